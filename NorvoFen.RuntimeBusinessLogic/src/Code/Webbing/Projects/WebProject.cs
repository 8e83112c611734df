using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using Zeta.EnterpriseLibrary;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Common.Collections;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Data.Common;
using Zeta.EnterpriseLibrary.Data.OleDB;
using Zeta.EnterpriseLibrary.Logging;
using Zeta.EnterpriseLibrary.Tools;
using Zeta.EnterpriseLibrary.Tools.GuiIntegration.Console;
using Zeta.EnterpriseLibrary.Tools.Security;
using NorvoFen.RuntimeBase.Code;
using NorvoFen.RuntimeBase.Code.Caching;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Files;
using NorvoFen.RuntimeBase.Code.Model;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBase.Code.Xml;
using NorvoFen.RuntimeBusinessLogic.Code;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Code.Data;
using NorvoFen.RuntimeBusinessLogic.Code.Extensions;
using NorvoFen.RuntimeBusinessLogic.Code.Macros;
using NorvoFen.RuntimeBusinessLogic.Code.Publishing;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Tools.Rendering.ItemExpander;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.AccessControl;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.ChangeLog;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Locking;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Workflow;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.Settings;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.UserManagement;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.Licensing;
using NorvoFen.Licensing.Encryption;
using NorvoFen.Licensing.Settings;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects
{
    /// <summary>
    /// A web project of a Producer process. Main interface to all other parts of the program.
    /// It connects to all other tools and settings of the Producer.
    /// </summary>
    [ComVisible(true)]
    public class WebProject : IWebProjectLogFileWriter, IScriptObject, NorvoFen.RuntimeBase.Code.Caching.IActivatableCache, IDisposable
    {
        #region " Declarations "

        /// <summary>
        /// Called when a check is needed (e.g. if the web project is already open in another Web Project Designer),
        /// if the project should be opened or not.
        /// </summary>
        public event WebProjectCheckOpenEventHandler CheckOpen;

        /// <summary>
        /// Called while loading the web project directly before the settings and the databse components are loaded.
        /// </summary>
        public event EventHandler Loading;

        /// <summary>
        /// Called after the web project was successfully loaded.
        /// </summary>
        public event EventHandler Loaded;

        /// <summary>
        /// Called while closing the web project directly before all settings and databse components are unloaded.
        /// </summary>
        public event EventHandler Closing;

        /// <summary>
        /// Called after the web project was closed.
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// Event that is fired when a Web Entity has been stored to the database.
        /// </summary>
        public event WebEntityStoredEventHandler WebEntityStored;

        private FileInfo _databaseFilePath;
        private FileInfo _settingsFilePath;
        private WebProjectSettings _settings;
        private TemplateProjectsManager _templateProjectsManager;
        private WebProjectBackupManager _backupManager;
        private WebChangeLogManager _changeLogManager;
        private WebPageItemManager _pageItemManager;
        private WebAttributeManager _attributeManager;
        private WebAssetManager _assetManager;
        private WebDependencyManager _dependencyManager;
        private MacroManager _macroManager;
        private WebStyleManager _styleManager;
        private WebUserManager _userManager;
        private WebWorkflowManager _workflowManager;
        private WebLockManager _lockManager;
        private WebPageManager _pageManager;
        private RssManager _rssManager;
        private WebPermissionManager _permissionManager;
        private WebScriptContext _scriptContext;
        private WebAccessControlCentral _accessControlCentral;
        private TimeSpan _keepAliveInterval;
        private ConnectionPoolGuardingConnection _connectionPoolGuard;
        private IAdoNetQuerier _dataQuerier;
        private bool _isKeepAliveActive = true;
        private DateTime _lastKeepAlive = DateTime.MinValue;
        private readonly object _thisLock = new object();

    #endregion

        #region " Declarations: Cascading Caches "

        #region " Declarations "

        /// <summary>
        /// connection string to the WWW file
        /// </summary>
        private SmartConnectionString _cacheFor_ConnectionString;

        /// <summary>
        /// web folder path
        /// </summary>
        private DirectoryInfo _cacheFor_ProjectFolderPath;

        /// <summary>
        /// application macros for this web project
        /// </summary>
        private Dictionary<string, string> _cacheFor_ApplicationMacros;

        /// <summary>
        /// web project macros for this web project
        /// </summary>
        private Dictionary<string, string> _cacheFor_WebProjectMacros;

        /// <summary>
        /// determines if the web database is a Microsoft Access DB
        /// </summary>
        private bool? _cacheFor_IsMicrosoftAccessWebDatabase;

        /// <summary>
        /// web project is loaded
        /// </summary>
        private bool? _cacheFor_IsLoaded;

        /// <summary>
        /// WebProject object that is built out of the Active Objects folder
        /// </summary>
        private WebProject _smartObjectsWebProject;

        #endregion

        #region " Clear Cache "

        /// <summary>
        /// Clears all in-memory cached variables.
        /// </summary>
        private void clearInMemoryCache()
        {
            // in-memory caching
            Host.Current.ApplicationCacheManager.ClearAll();

            // clear cascading cache variables
            _cacheFor_ConnectionString = null;
            _cacheFor_ProjectFolderPath = null;
            _cacheFor_ApplicationMacros = null;
            _cacheFor_WebProjectMacros = null;
            _cacheFor_IsMicrosoftAccessWebDatabase = null;
            _cacheFor_IsLoaded = null;
        }

        #endregion

        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        public WebProject()
        {
            // Clear runs before registration, so the host cache manager never sees a
            // half-initialized instance. The keep-alive defaults are also set here: active, 60
            // seconds, last run at DateTime.MinValue.
            Clear();
            // Registration means host-wide cache clears reach this object through
            // IActivatableCache.ClearCache until doDispose unregisters it.
            Host.Current.ApplicationCacheManager.RegisterCache(this);
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~WebProject()
        {
            // During finalization only the unregister call and the guard close run with
            // isDisposing false. The managers are still disposed from here as well, because
            // doDispose does not branch on the flag for them.
            doDispose(false);
        }

        /// <summary>
        /// Fixed dispose pattern.
        /// </summary>
        /// <remarks>Suppresses finalizing the object if Dispose was already called.</remarks>
        public void Dispose()
        {
            doDispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Fixed dispose pattern.
        /// </summary>
        /// <param name="isDisposing">Indicates if disposing happens.</param>
        private void doDispose(bool isDisposing)
        {
            // unregister us
            Host.SafeUnregisterCache(this);

            // dispose members
            if (_settings != null)
                _settings.Dispose();
            if (_templateProjectsManager != null)
                _templateProjectsManager.Dispose();
            if (_pageItemManager != null)
                _pageItemManager.Dispose();
            if (_attributeManager != null)
                _attributeManager.Dispose();
            if (_assetManager != null)
                _assetManager.Dispose();
            if (_userManager != null)
                _userManager.Dispose();
            if (_pageManager != null)
                _pageManager.Dispose();
            if (_rssManager != null)
                _rssManager.Dispose();
            if (_permissionManager != null)
                _permissionManager.Dispose();
            // dispose the connection pool guard
            ConnectionPoolGuardingConnection.SafeCloseFully(ref _connectionPoolGuard, isDisposing);
        }

        /// <summary>
        /// Gets the precalculated value of a file asset, page asset or image asset.
        /// </summary>
        /// <param name="obj">Object for which to get the precalculated value.</param>
        /// <param name="name">Name of the precalculated value.</param>
        /// <returns>Precalcualted value.</returns>
        public string GetPrecalculatedValue(IUniqueStoreID obj, string name)
        {
            // The reference ID is placed into the SQL text directly and the name goes through
            // escapeSqlString, which doubles single quotes. For example, a name of "it's" becomes
            // 'it''s' inside the literal.
            object objValue = DataQuerier.ExecuteValue(string.Format(@"SELECT [Value]
					FROM [PrecalculatedValue]
					WHERE [RefUniqueStoreID]='{0}' AND [Name]='{1}'", obj.UniqueStoreID, escapeSqlString(name)),
				new DataCacheInformation("PrecalculatedValue"));
            // A missing row gives null, which is different from a stored empty string.
            if (objValue == null)
                return null;
            DBHelper.ReadField(out string result, objValue);
            return result;
        }

        /// <summary>
        /// Sets the precalculated value for a file asset, page asset or image asset.
        /// </summary>
        /// <param name="obj">Object for which to set the precalculated value.</param>
        /// <param name="name">Name of the precalculated value.</param>
        /// <param name="value">Precalculated value.</param>
        public void SetPrecalculatedValue(IUniqueStoreID obj, string name, string value)
        {
            using (IAdoNetUpdater updater = DataQuerier.CreateUpdater())
            {
                updater.Open(new DataCacheInformation("PrecalculatedValue"), string.Format(
                    @"SELECT *
						FROM [PrecalculatedValue]
						WHERE [RefUniqueStoreID]='{0}' AND [Name]='{1}'", obj.UniqueStoreID, escapeSqlString(name)));
                // CheckGetOrAddNewRow reuses the row found by the select or adds a new one, so
                // each pair of reference ID and name holds at most one value that is overwritten.
                // DateCreated is rewritten on every update, so it holds the time of the last
                // write.
                DataRow rowThisPage = updater.CheckGetOrAddNewRow();
                rowThisPage["RefUniqueStoreID"] = DBHelper.WriteField(obj.UniqueStoreID);
                rowThisPage["Name"] = DBHelper.WriteField(name);
                rowThisPage["Value"] = DBHelper.WriteField(value);
                rowThisPage["DateCreated"] = DBHelper.WriteField(DateTime.Now);
                updater.Update();
            }
        }

        /// <summary>
        /// Loads the specified web project path.
        /// </summary>
        /// <param name="path">The path to the web project, either a dabase or settings file.</param>
        public virtual void Load(FileOrDirectoryInfo path)
        {
            FileInfo filePathSettings;
            FileInfo filePathDatabase;
            SmartConnectionString csConnectionStringWww;
            ConnectionStringInfo connectionStringWwwInfo;
            //
            // clear old stuff
            WebProjectSettings previousSettings = _settings;
            Clear();
            // Path resolution and querier creation happen under _thisLock, the same lock
            // ClearCache takes. This way ClearCache never sees new paths together with a missing
            // querier. The events and the settings load below run outside the lock, so handlers
            // can call back into this object.
            lock (_thisLock)
            {
                LogCentral.Current.LogInfo(string.Format("Loading web project from path '{0}'...", path.FullName));
                // fill new
                filePathSettings = makeValidSettingsFilePath(path);
                filePathDatabase = makeValidWebDBFilePath(path);
                // A path that does not exist is stored as null. IsLoaded, ProjectFolderPath and
                // ConnectionString all treat null as "not present".
                if (filePathSettings.Exists)
                    _settingsFilePath = filePathSettings;
                else
                    _settingsFilePath = null;
                if (filePathDatabase.Exists)
                    _databaseFilePath = filePathDatabase;
                else
                    _databaseFilePath = null;

                // A fresh settings object replaces the one Clear dropped. This one is created
                // directly, not through the Settings getter, so it has no ItemStored or ItemLoaded
                // handlers that clear the in-memory cache.
                _settings = new WebProjectSettings(this);
                if (previousSettings != null)
                    _settings.AutoCreateMissingFolders = previousSettings.AutoCreateMissingFolders;
                // The ConnectionString getter reads
                // Settings.ConfigSettings.AlternativeConnectionString before _settings.Load has
                // run. The alternative string is therefore taken from settings that are not yet
                // loaded. When it is empty, the getter falls back to the Jet file path of
                // _databaseFilePath. The value is cached for the rest of the load.
                csConnectionStringWww = ConnectionString;
                connectionStringWwwInfo = new ConnectionStringInfo(csConnectionStringWww);
                _dataQuerier = connectionStringWwwInfo.CreateQuerierInstance();
                // The querier needs the host cache manager before the connection string is
                // assigned. The DataCacheInformation table names used throughout this class refer
                // to that cache.
                _dataQuerier.Initialize(Host.Current.CacheManager);
                // setup connection
                _dataQuerier.ConnectionString = ConnectionString;
            } // close the lock

            // finally fill the settings
            OnLoading(EventArgs.Empty);
            _settings.Load();

            // setup connection pool guard instance
            ConnectionPoolGuardingConnection.SafeCloseFully(ref _connectionPoolGuard, false);
            // UseConnectionPoolGuard is read after _settings.Load, so the guard follows the
            // project's stored configuration.
            if (_settings.ConfigSettings.UseConnectionPoolGuard)
                _connectionPoolGuard = new ConnectionPoolGuardingConnection(ConnectionString);
            else
                _connectionPoolGuard = null;

            // make sure that the file exists and is valid
            if (!IsSmartObjectWebProject)
            {
                // The result of the check is ignored here. A handler that wants to refuse the open
                // has to throw or act on its own.
                DoCheckOpen(true, true);
            }
            //
            OnLoaded(EventArgs.Empty);
            LogCentral.Current.LogInfo(string.Format("Loaded web project from path '{0}'.", path.FullName));
        }

        /// <summary>
        /// Closes the web file.
        /// </summary>
        public void Close()
        {
            if (IsLoaded)
            {
                // The folder name is captured before Clear, because BaseFolder returns null once
                // _settings is gone. Both log lines need it.
                string basefolder = this.BaseFolder;

                // close all settings first
                LogCentral.Current.LogInfo(string.Format("Closing web project '{0}'...", basefolder));

                // order: first close settings
                this._settings.Close();

                // Make sure that all background threads have been finished
                Host.Current.ThreadPoolManager.WaitForFinished();

                // fire closing event
                OnClosing(EventArgs.Empty);
                // Clear drops every manager reference without disposing it. Only doDispose
                // disposes the managers.
                Clear();
                // ok, close everything
                _settingsFilePath = null;
                _databaseFilePath = null;
                // The paths and settings are already null after Clear. These assignments repeat
                // that state before Closed is raised.
                _settings = null;
                // fire closed event
                OnClosed(EventArgs.Empty);
                LogCentral.Current.LogInfo(string.Format("Closed web project '{0}'.", basefolder));
            }
            // dispose the connection pool guard
            ConnectionPoolGuardingConnection.SafeCloseFully(ref _connectionPoolGuard, false);
        }

        /// <summary>
        /// Initializes the web project.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Completes all paths.
        /// </summary>
        public string CompletePaths(string text)
        {
            // Null and empty strings are returned unchanged. Text without "$(" skips all macro
            // work, including building the macro dictionaries.
            if (string.IsNullOrEmpty(text))
                return text;
            if (text.Contains("$("))
            {
                // Application macros are expanded before project macros. A value produced by the
                // first pass that contains another "$(Name)" is still replaced by the second pass.
                text = expandApplicationMacros(text);
                text = expandWebProjectMacros(text);

                // Now
                if (text.Contains("$(Now"))
                {
                    DateTime dateNow = DateTime.Now;
                    string datetimeNow = dateNow.ToString("yyyy-MM-dd HH_mm_ss");
                    string dateNowdate = dateNow.ToString("yyyy-MM-dd");
                    string dateNowtime = dateNow.ToString("HH_mm_ss");
                    text = text.Replace("$(Now)", datetimeNow);
                    text = text.Replace("$(NowDate)", dateNowdate);
                    text = text.Replace("$(NowTime)", dateNowtime);
                }

                // file paths
                text = LogCentral.ExpandFilePathMacros(text); // handled by logging section
                return text;
            }
            else
                return text;
        }

        /// <summary>
        /// Expands the application macros for this web project.
        /// (application, windows, special, adobe, photoshop, web settings)
        /// </summary>
        private string expandApplicationMacros(string text)
        {
            if (text.Contains("$("))
            {
                // source settings
                if (_cacheFor_ApplicationMacros == null)
                {
                    _cacheFor_ApplicationMacros = new Dictionary<string, string>();

                    // ******** APPLICATION ********
                    _cacheFor_ApplicationMacros["$(AppName)"] = RuntimeBaseConfiguration.ApplicationTitle;
                    DateTime buildTime;
                    Version asmVersion;
                    // Without an entry assembly location, the build time falls back to the current
                    // time and the version falls back to 0.0. This keeps the keys present.
                    if (Host.EntryAssemblyLocation == null)
                    {
                        buildTime = DateTime.Now;
                        asmVersion = new Version();
                    }
                    else
                    {
                        FileInfo appBuildInfo = new FileInfo(Host.EntryAssemblyLocation);
                        buildTime = appBuildInfo.LastWriteTime;
                        asmVersion = Host.EntryAssemblyVersion;
                    }
                    // Only the major and minor parts are shown. For example, version 5.2.1234.0
                    // gives "5.2", and the build number 1234 goes into $(AppBuildNumber).
                    _cacheFor_ApplicationMacros["$(AppVersion)"] = string.Format("{0}.{1}", asmVersion.Major, asmVersion.Minor);
                    _cacheFor_ApplicationMacros["$(AppBuildDateTime)"] = buildTime.ToString();
                    _cacheFor_ApplicationMacros["$(AppBuildDate)"] = buildTime.ToShortDateString();
                    _cacheFor_ApplicationMacros["$(AppBuildTime)"] = buildTime.ToShortTimeString();
                    _cacheFor_ApplicationMacros["$(AppBuildNumber)"] = asmVersion.Build.ToString();
                    _cacheFor_ApplicationMacros["$(AppBuildFlavour)"] = Host.Current.ApplicationBuildFlavour;

                    // ******** WINDOWS ********
                    _cacheFor_ApplicationMacros["$(WindowsMachineName)"] = Environment.MachineName;
                    _cacheFor_ApplicationMacros["$(WindowsUserName)"] = Environment.UserName;
                    _cacheFor_ApplicationMacros["$(WindowsUserDomainName)"] = Environment.UserDomainName;

                    // ******** MISC ********
                    _cacheFor_ApplicationMacros["$(ZPRootFolder)"] = Host.Current.RootInstallationFolder.FullName;
                    // A missing plug-ins folder maps to an empty string, so the key always exists.
                    // The Calling, Entry and Executing module folder keys below are added only
                    // when the host knows the location. Otherwise those placeholders stay
                    // unexpanded.
                    _cacheFor_ApplicationMacros["$(ZPPlugInsFolder)"] = Host.Current.ApplicationPlugInsFolder == null ? string.Empty : Host.Current.ApplicationPlugInsFolder.FullName;
                    _cacheFor_ApplicationMacros["$(ZPBackupFolder)"] = Host.Current.BackupFolder.FullName;
                    _cacheFor_ApplicationMacros["$(ZPApplicationsFolder)"] = Host.Current.ApplicationsFolder.FullName;
                    _cacheFor_ApplicationMacros["$(ZPApplicationResourcesFolder)"] = Host.Current.ApplicationResourcesFolder.FullName;
                    _cacheFor_ApplicationMacros["$(ZPProjectsFolder)"] = Host.Current.ProjectsFolder.FullName;
                    _cacheFor_ApplicationMacros["$(ZPDocumentationFolder)"] = Host.Current.DocumentationFolder.FullName;
                    _cacheFor_ApplicationMacros["$(ZPStationaryFolder)"] = Host.Current.StationaryFolder.FullName;
                    _cacheFor_ApplicationMacros["$(ZPLayoutsFolder)"] = Host.Current.GlobalLayoutsFolder.FullName;
                    // These values come from Settings, so the application dictionary also depends
                    // on the loaded project, not only on the machine.
                    _cacheFor_ApplicationMacros["$(NorvoFenOnlineModulesUserName)"] = this.Settings.NorvoFenOnlineModulesUserName;
                    _cacheFor_ApplicationMacros["$(NorvoFenOnlineModulesLoggedInUserToken)"] = this.Settings.NorvoFenOnlineModulesLoggedInUserToken;
                    if (Host.CallingAssemblyLocation != null)
                        _cacheFor_ApplicationMacros["$(CallingModuleFolder)"] = PathHelper.SplitPath(Host.CallingAssemblyLocation).DriveOrShareAndDirectory;
                    if (Host.EntryAssemblyLocation != null)
                        _cacheFor_ApplicationMacros["$(EntryModuleFolder)"] = PathHelper.SplitPath(Host.EntryAssemblyLocation).DriveOrShareAndDirectory;
                    if (Host.ExecutingAssemblyLocation != null)
                        _cacheFor_ApplicationMacros["$(ExecutingModuleFolder)"] = PathHelper.SplitPath(Host.ExecutingAssemblyLocation).DriveOrShareAndDirectory;

                    // ******** SPECIAL ********
                    _cacheFor_ApplicationMacros["$(AppDataFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    _cacheFor_ApplicationMacros["$(CommonAppDataFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    _cacheFor_ApplicationMacros["$(CookiesFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.Cookies);
                    _cacheFor_ApplicationMacros["$(HistoryFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.History);
                    _cacheFor_ApplicationMacros["$(InternetCacheFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
                    _cacheFor_ApplicationMacros["$(LocalAppDataFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    // Don't use Environment.SpecialFolder.MyDocuments because it says the wrong on XP!
                    // BUT: It really generates the correct folder to Vista "documents"!!!
                    _cacheFor_ApplicationMacros["$(MyPicturesFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                    _cacheFor_ApplicationMacros["$(PersonalFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    _cacheFor_ApplicationMacros["$(ProgramFilesFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    _cacheFor_ApplicationMacros["$(ProgramFilesCommonFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                    _cacheFor_ApplicationMacros["$(SystemFolder)"] = Environment.GetFolderPath(Environment.SpecialFolder.System);

                    // ******** OTHER ********
                    _cacheFor_ApplicationMacros["$(VersionNo)"] = Host.Current.ApplicationBuildVersion.ToString();
                    _cacheFor_ApplicationMacros["$(VersionDate)"] = Host.Current.ApplicationBuildDate.ToString();
                    _cacheFor_ApplicationMacros["$(BuildFlavor)"] = Host.Current.ApplicationBuildFlavour;
                    _cacheFor_ApplicationMacros["$(IsDesktop)"] = Host.Current.IsDesktopInstallation.ToString();
                    _cacheFor_ApplicationMacros["$(UsedUILanguage3)"] = Host.Current.UsedUILanguage3;
                    _cacheFor_ApplicationMacros["$(OS)"] = Environment.OSVersion.VersionString;
                    _cacheFor_ApplicationMacros["$(NetVersion)"] = Environment.Version.ToString();
                    _cacheFor_ApplicationMacros["$(CurrentCulture)"] = System.Globalization.CultureInfo.CurrentCulture.Name;
                    _cacheFor_ApplicationMacros["$(CurrentUICulture)"] = System.Globalization.CultureInfo.CurrentUICulture.Name;
                }

                // do fast replacements
                foreach (string key in _cacheFor_ApplicationMacros.Keys)
                {
                    // The loop stops as soon as no "$(" remains, so fully expanded text does not
                    // scan the remaining keys. Dictionary order decides which key is applied
                    // first.
                    if (!text.Contains("$("))
                        break;
                    // Replace substitutes every occurrence of a key.
                    if (text.Contains(key))
                        text = text.Replace(key, _cacheFor_ApplicationMacros[key]);
                }
            }
            return text;
        }

        /// <summary>
        /// Expands the web project macros for this web project.
        /// </summary>
        private string expandWebProjectMacros(string text)
        {
            if (text.Contains("$("))
            {
                // source settings
                if (_cacheFor_WebProjectMacros == null)
                {
                    _cacheFor_WebProjectMacros = new Dictionary<string, string>();

                    // ******** WEB PROJECT ********
                    _cacheFor_WebProjectMacros["$(WebTitle)"] = this.Settings.Title;
                    _cacheFor_WebProjectMacros["$(WebBaseFolder)"] = this.Settings.WebFolder.FullName;
                    _cacheFor_WebProjectMacros["$(WebProjectFolder)"] = this.Settings.BaseFolder.FullName;
                    _cacheFor_WebProjectMacros["$(WebProjectConnectionString)"] = this.ConnectionString.ToString();
                    // Reading this macro forces SmartObjectsWebProject to load. That load throws
                    // when the Active Objects folder is missing or invalid, so building this
                    // dictionary can throw for such an installation.
                    _cacheFor_WebProjectMacros["$(WebProjectActiveObjectsConnectionString)"] = this.SmartObjectsWebProject.ConnectionString.ToString();
                    // The primary template connection string exists only for a template stored in
                    // a database. In every other case the key maps to an empty string, so the
                    // placeholder is removed instead of left in the text.
                    if (this.Settings.PrimaryTemplateLink != null &&
                        this.Settings.PrimaryTemplateLink.TemplateProject != null &&
                        this.Settings.PrimaryTemplateLink.TemplateProject.TemplateDataContainer == TemplateDataContainer.Database)
                        _cacheFor_WebProjectMacros["$(PrimaryTemplateProjectConnectionString)"] = this.Settings.PrimaryTemplateLink.TemplateProject.ConnectionString.ToString();
                    else
                        _cacheFor_WebProjectMacros["$(PrimaryTemplateProjectConnectionString)"] = string.Empty;
                    WebUser user = this.Settings.CurrentUser;
                    // Without a current user, all four user keys map to empty strings, so the
                    // placeholders disappear.
                    if (user == null)
                    {
                        _cacheFor_WebProjectMacros["$(WebCurrentUserSamName)"] = string.Empty;
                        _cacheFor_WebProjectMacros["$(WebCurrentUserDomainName)"] = string.Empty;
                        _cacheFor_WebProjectMacros["$(WebCurrentUserEMail)"] = string.Empty;
                        _cacheFor_WebProjectMacros["$(WebCurrentUserName)"] = string.Empty;
                    }
                    else
                    {
                        _cacheFor_WebProjectMacros["$(WebCurrentUserSamName)"] = user.SamName;
                        _cacheFor_WebProjectMacros["$(WebCurrentUserDomainName)"] = user.DomainName;
                        _cacheFor_WebProjectMacros["$(WebCurrentUserEMail)"] = user.EMail;
                        _cacheFor_WebProjectMacros["$(WebCurrentUserName)"] = user.NameIntelli;
                    }

                    // ******** OUTPUT ********
                    _cacheFor_WebProjectMacros["$(WebOutputBaseFolder)"] = this.Settings.OutputBaseFolder.FullName;
                    // ConvertBackSlashsToForwardSlashs
                    string webOutputBaseFolderVirtual = PathHelper.ConvertBackSlashsToForwardSlashs(this.Settings.OutputBaseFolder.FullName);
                    webOutputBaseFolderVirtual = ProducerPathHelper.UrlEncode(webOutputBaseFolderVirtual, PathHelper.UrlEncoding.ASCIIOnlyDataStrings, Encoding.Default);
                    _cacheFor_WebProjectMacros["$(WebOutputBaseFolderVirtual)"] = webOutputBaseFolderVirtual;
                }
                // do the replacements
                foreach (string key in _cacheFor_WebProjectMacros.Keys)
                {
                    if (!text.Contains("$("))
                        break;
                    if (text.Contains(key))
                        text = text.Replace(key, _cacheFor_WebProjectMacros[key]);
                }
            }
            return text;
        }

        /// <summary>
        /// Completes all paths also for the specified output page.
        /// </summary>
        public string CompletePaths(string text, WebPage page, VersioningVersion versioningVersion)
        {
            string pagePath = string.Empty;
            // The page output path is computed only when one of the two page placeholders appears,
            // because computing it needs the page manager and the primary template.
            if (text.Contains("$(PageRelativeOutputPath)") || text.Contains("$(PageRelativeOutputPathVirtual)"))
            {
                pagePath = PageManager.GetRelativePageOutputFilePath(page, PrimaryTemplateProject, versioningVersion).FullName;
            }
            // The plain placeholder is replaced before pagePath is rewritten for the virtual form,
            // so each placeholder gets its own form of the path.
            if (text.Contains("$(PageRelativeOutputPath)"))
            {
                // setup relative output folders
                text = text.Replace("$(PageRelativeOutputPath)", pagePath);
            }
            if (text.Contains("$(PageRelativeOutputPathVirtual)"))
            {
                pagePath = PathHelper.ConvertBackSlashsToForwardSlashs(pagePath);
                pagePath = ProducerPathHelper.UrlEncode(pagePath, PathHelper.UrlEncoding.ASCIIOnlyDataStrings, Encoding.Default);
                text = text.Replace("$(PageRelativeOutputPathVirtual)", pagePath);
            }
            // now do standard completition
            return CompletePaths(text);
        }

        /// <summary>
        /// Sets all pages as _built_.
        /// </summary>
        public void SetAllPagesBuilt()
        {
            // Every page row is marked with BuildState.Ok, regardless of its previous state.
            DataQuerier.ExecuteNonQuery(String.Format(@"UPDATE [Page] 
					SET [Page].[BuildState]={0}", (int)BuildState.Ok),
                new DataCacheInformation("Page"));
        }

        /// <summary>
        /// Gets the next web project in the bubble chain (the Active Objects web project), or NULL
        /// if this is already the Active Objects web project.
        /// </summary>
        public WebProject GetNextWebProjectInBubbleChain()
        {
            if (IsSmartObjectWebProject)
                return null;
            WebProject result = SmartObjectsWebProject;
            return result;
        }

        /// <summary>
        /// Gets the list of available macros with their current values.
        /// </summary>
        /// <param name="category">The categories of additional macros to include.</param>
        /// <returns>Array of name/value pairs.</returns>
        public Pair<string, string>[] GetMacrosList(MacroCategory category)
        {
            List<string> names = new List<string>
            {
                "WebOutputBaseFolder",
                "WebOutputBaseFolderVirtual",
                "AdminToolsFolder",
                "CommonAdminToolsFolder",
                "AppDataFolder",
                "CommonAppDataFolder",
                "CommonDocumentsFolder",
                "CookiesFolder",
                "HistoryFolder",
                "InternetCacheFolder",
                "LocalAppDataFolder",
                "MyPicturesFolder",
                "PersonalFolder",
                "ProgramFilesFolder",
                "ProgramFilesCommonFolder",
                "SystemFolder",
                "WindowsFolder",
                "AppName",
                "AppVersion",
                "AppBuildDate",
                "AppBuildTime",
                "AppBuildNumber",
                "AppBuildFlavour",
                "Now",
                "NowDate",
                "NowTime",
                "WebTitle",
                "WebBaseFolder",
                "WebProjectFolder",
                "WebCurrentUserSamName",
                "WebCurrentUserDomainName",
                "WebCurrentUserEMail",
                "WebCurrentUserName",
                "ZPRootFolder",
                "ZPPlugInsFolder",
                "ZPBackupFolder",
                "ZPApplicationsFolder",
                "ZPApplicationResourcesFolder",
                "ZPProjectsFolder",
                "ZPDocumentationFolder",
                "ZPStationaryFolder",
                "ZPLayoutsFolder",
                "WindowsMachineName",
                "WindowsUserName",
                "WindowsUserDomainName",
                "CallingModuleFolder",
                "EntryModuleFolder",
                "ExecutingModuleFolder",
                "NorvoFenOnlineModulesUserName",
                "NorvoFenOnlineModulesLoggedInUserToken",
                "VersionNo",
                "VersionDate",
                "BuildFlavor",
                "IsDesktop",
                "UsedUILanguage3",
                "OS",
                "NetVersion",
                "CurrentCulture",
                "CurrentUICulture"
            };
            // Category is a flag set, so one call can add the extra names of several categories.
            // When both editor categories are set, TemporaryEditFilePath is added twice.
            if ((category & MacroCategory.LocalePreviewCommandLine) != 0)
            {
                names.Add("PageRelativeOutputPath");
                names.Add("PageRelativeOutputPathVirtual");
            }
            if ((category & MacroCategory.ImageAssetExternEditorCommandLine) != 0)
                names.Add("AssetSourceFilePath");
            if ((category & MacroCategory.HtmlTextExternEditorCommandLine) != 0)
                names.Add("TemporaryEditFilePath");
            if ((category & MacroCategory.TextExternEditorCommandLine) != 0)
                names.Add("TemporaryEditFilePath");
            // Every name is reported, whether or not it currently expands.
            return doGetMacrosList(names);
        }

        /// <summary>
        /// Resets the web project to an empty, unloaded state.
        /// </summary>
        public void Clear()
        {
            ((NorvoFen.RuntimeBase.Code.Caching.IActivatableCache)this).ClearCache();
            clearInMemoryCache();
            _databaseFilePath = null;
            _settingsFilePath = null;
            _settings = null;
            // _changeLogManager, _permissionManager, _accessControlCentral, _dataQuerier and
            // _connectionPoolGuard are not reset here. They survive Clear until replaced or
            // disposed.
            _templateProjectsManager = null;
            _backupManager = null;
            _pageItemManager = null;
            _attributeManager = null;
            _pageManager = null;
            _rssManager = null;
            _assetManager = null;
            _dependencyManager = null;
            _macroManager = null;
            _styleManager = null;
            _userManager = null;
            _workflowManager = null;
            _lockManager = null;
            _scriptContext = null;
            // The Active Objects project is dropped, not disposed, so the next access loads a new
            // instance.
            _smartObjectsWebProject = null;
            _isKeepAliveActive = true;
            // The keep-alive defaults are: active, 60-second interval, and a last run at MinValue.
            // With MinValue, the first ProcessKeepAlive after a load always writes a row.
            _keepAliveInterval = TimeSpan.FromSeconds(60);
            _lastKeepAlive = DateTime.MinValue;
        }

        /// <summary>
        /// Notifies that a web entity has been stored.
        /// </summary>
        /// <param name="entity">The stored entity.</param>
        /// <param name="userState">Optional user state.</param>
        internal void NotifyWebEntityStored(WebEntityBase entity, object userState)
        {
            WebEntityStoredEventArgs eventArgs = new WebEntityStoredEventArgs(entity, userState);
            OnWebEntityStored(eventArgs);
        }

        /// <summary>
        /// Makes a valid 'www.mdb' file path out of the input.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>Path to an existing configuration file.</returns>
        private static FileInfo makeValidWebDBFilePath(FileOrDirectoryInfo path)
        {
            // A path that already ends in the database extension is used as given, even if the
            // file does not exist. The extension comparison ignores case.
            if (path.File.Extension.ToLowerInvariant() ==
                WebProjectSettings.FixDatabaseFileExtension.ToLowerInvariant())
                return path.File;
            // When a settings file is passed, the lookup moves to its folder, so the database next
            // to it or in its "web" subfolder is found.
            if (path.File.Extension.ToLowerInvariant() ==
                WebProjectSettings.FixConfigurationFileExtension.ToLowerInvariant())
                path = new FileOrDirectoryInfo(path.File.Directory);
            // The folder is searched first, then its "web" subfolder. If neither exists, the input
            // path is returned, and Load then sees that it does not exist.
            if (path.Combine(WebProjectSettings.FixDatabaseFileName).File.Exists)
                return path.Combine(WebProjectSettings.FixDatabaseFileName).File;
            if (path.Combine("web\\" + WebProjectSettings.FixDatabaseFileName).File.Exists)
                return path.Combine("web\\" + WebProjectSettings.FixDatabaseFileName).File;
            return path.File;
        }

        /// <summary>
        /// Makes a valid 'cfgwebsettings.xml' file path out of the input.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>Path to an existing configuration file.</returns>
        private static FileInfo makeValidSettingsFilePath(FileOrDirectoryInfo path)
        {
            // A settings file path is used as given. Otherwise the settings file is searched in
            // the folder, then in its "web" subfolder, and the input is returned when neither
            // exists.
            if (path.File.Extension.ToLowerInvariant() ==
                WebProjectSettings.FixConfigurationFileExtension.ToLowerInvariant())
                return path.File;
            if (path.Combine(WebProjectSettings.FixConfigurationFileName).File.Exists)
                return path.Combine(WebProjectSettings.FixConfigurationFileName).File;
            if (path.Combine("web\\" + WebProjectSettings.FixConfigurationFileName).File.Exists)
                return path.Combine("web\\" + WebProjectSettings.FixConfigurationFileName).File;
            return path.File;
        }

        #region " Backpack "

        /// <summary>
        /// Deletes backpack infos.
        /// </summary>
        /// <param name="refID">Reference ID.</param>
        /// <param name="refType">Reference type.</param>
        public void DeleteBackpackInfos(int refID, BackpackInfoType refType)
        {
            // Every backpack entry of this object is deleted. The values are passed as parameters,
            // so no escaping is needed here.
            DataQuerier.ExecuteNonQuery(String.Format(@"DELETE FROM [BackpackInfo] 
				WHERE [RefID]=@ID AND [RefType]=@Type"),
                DataQuerier.CreateParameterCollection(new DbParameter[] {
					DataQuerier.CreateParameter("@ID", refID),
					DataQuerier.CreateParameter("@Type", (int)refType)}),
                new DataCacheInformation("BackpackInfo"));
        }

        /// <summary>
        /// Deletes a backpack info.
        /// </summary>
        /// <param name="refID">Reference ID.</param>
        /// <param name="refType">Reference type.</param>
        /// <param name="key">The key/name to read.</param>
        public void DeleteBackpackInfo(int refID, BackpackInfoType refType, string key)
        {
            DataQuerier.ExecuteNonQuery(String.Format(@"DELETE FROM [BackpackInfo] 
				WHERE [RefID]=@ID AND [RefType]=@Type AND [Name]=@Name"),
                DataQuerier.CreateParameterCollection(new DbParameter[] {
					DataQuerier.CreateParameter("@ID", refID), DataQuerier.CreateParameter("@Type", (int)refType),
					DataQuerier.CreateParameter("@Name", key)}),
                new DataCacheInformation("BackpackInfo"));
        }

        /// <summary>
        /// Gets the value of a specified backpack info value.
        /// </summary>
        /// <param name="refID">Reference ID of the object.</param>
        /// <param name="refType">Reference type of the object.</param>
        /// <param name="key">The key/name to look for.</param>
        /// <returns>The value or NULL when not found.</returns>
        public object ReadBackpackInfoValue(int refID, BackpackInfoType refType, string key)
        {
            // A missing row yields whatever ConvertHelper.ToString returns for null. The declared
            // return type is object, but the value is always the result of that string conversion.
            return ConvertHelper.ToString(DataQuerier.ExecuteValue(String.Format(
                @"SELECT [Value]
				FROM [BackpackInfo] 
				WHERE [RefID]=@ID AND [RefType]=@Type AND [Name]=@Name"),
                DataQuerier.CreateParameterCollection(new DbParameter[] {
					DataQuerier.CreateParameter("@ID", refID), DataQuerier.CreateParameter("@Type", (int)refType),
					DataQuerier.CreateParameter("@Name", key)}),
                new DataCacheInformation("BackpackInfo")));
        }

        /// <summary>
        /// Stores a key/value pair to the backpack file.
        /// </summary>
        /// <param name="refID">Reference ID of the object.</param>
        /// <param name="refType">Reference type of the object.</param>
        /// <param name="key">The key/name to look for.</param>
        /// <param name="value">The value to apply to a specific key.</param>
        public void StoreBackpackInfoValue(int refID, BackpackInfoType refType, string key, object value)
        {
            using (IAdoNetUpdater updater = DataQuerier.CreateUpdater())
            {
                // The reference ID and type are numbers formatted into the SQL text. The key is
                // escaped by doubling quotes.
                updater.Open(new DataCacheInformation("BackpackInfo"),
					string.Format(@"SELECT * 
						FROM [BackpackInfo] 
						WHERE [RefID]={0} AND [RefType]={1} AND [Name]='{2}'", refID, (int)refType, escapeSqlString(key)));
                // Open a new row and make new settings
                DataRow newRow = updater.CheckGetOrAddNewRow();
                newRow["RefID"] = DBHelper.WriteField(refID);
                // The type is written as the enum value, while the queries compare it with its
                // integer cast.
                newRow["RefType"] = DBHelper.WriteField(refType);
                newRow["Name"] = DBHelper.WriteField(key);
                // Every value is stored as text. Readers get strings back, not the original types.
                newRow["Value"] = DBHelper.WriteField(ConvertHelper.ToString(value));
                updater.Update();
            }
        }

        /// <summary>
        /// Reads all backpack infos.
        /// </summary>
        /// <param name="refID">Reference ID of the object.</param>
        /// <param name="refType">Reference type of the object.</param>
        /// <returns>Settings read.</returns>
        public StringObjectDictionary ReadBackpackInfos(int refID, BackpackInfoType refType)
        {
            StringObjectDictionary settings = new StringObjectDictionary();
            // Reference IDs of zero or less are treated as unsaved objects and return an empty
            // dictionary without a query.
            if (refID > 0)
            {
                DataTable tableBackpack = DataQuerier.ExecuteTable(String.Format(
                    @"SELECT [Name], [Value]
					FROM [BackpackInfo] 
					WHERE [RefID]=@ID AND [RefType]=@Type"),
                        DataQuerier.CreateParameterCollection(new DbParameter[] {
							DataQuerier.CreateParameter("@ID", refID),
							DataQuerier.CreateParameter("@Type", (int)refType)}),
                            new DataCacheInformation("BackpackInfo"));
                if (tableBackpack != null)
                {
                    foreach (DataRow settingRow in tableBackpack.Rows)
                    {
                        DBHelper.ReadField(out string key, settingRow["Name"]);
                        DBHelper.ReadField(out string value, settingRow["Value"]);
                        // Indexer assignment means a duplicate name read later replaces an earlier
                        // one.
                        settings[key] = value;
                    }
                }
            }
            return settings;
        }

        /// <summary>
        /// Sets backpack infos.
        /// </summary>
        /// <param name="refID">Reference ID of the object.</param>
        /// <param name="refType">Reference type of the object.</param>
        /// <param name="infos">Infos to set.</param>
        public void StoreBackpackInfos(int refID, BackpackInfoType refType, StringObjectDictionary infos)
        {
            // A null or empty dictionary stores nothing. Keys already stored but not in the
            // dictionary are kept, because this call never deletes.
            if (infos != null && infos.Count > 0)
            {
                foreach (string key in infos.Keys)
                {
                    // Each key is a separate select and update, not one batch.
                    StoreBackpackInfoValue(refID, refType, key, infos[key]);
                }
            }
        }

        /// <summary>
        /// Searches objects with a specific backpack info with key.
        /// </summary>
        /// <param name="refType">The reference type.</param>
        /// <param name="key">The key.</param>
        /// <returns>List of reference IDs.</returns>
        public IntCollection FindObjectsWithBackpackInfoWithKey(BackpackInfoType refType, string key)
        {
            DataTable table = DataQuerier.ExecuteTable(
                @"SELECT [RefID] 
				FROM [BackpackInfo] 
				WHERE [Name]=@Name AND [RefType]=@Type", DataQuerier.CreateParameterCollection(new DbParameter[] {
					DataQuerier.CreateParameter("@Name", key), DataQuerier.CreateParameter("@Type", (int)refType) }),
                new DataCacheInformation("BackpackInfo"));
            // A null table is returned as an empty collection, so callers never receive null.
            if (table == null)
                return new IntCollection();
            else
            {
                IntCollection result = new IntCollection();
                foreach (DataRow row in table.Rows)
                {
                    DBHelper.ReadField(out int refID, row["RefID"]);
                    result.Add(refID);
                }
                return result;
            }
        }

        /// <summary>
        /// Searches objects with a specific backpack info with value.
        /// </summary>
        /// <param name="refType">The reference type.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns>List of reference IDs.</returns>
        public IntCollection FindObjectsWithBackpackInfoWithValue(BackpackInfoType refType, string key, string value)
        {
            DataTable table = DataQuerier.ExecuteTable(@"SELECT [RefID] 
				FROM [BackpackInfo] 
				WHERE [Name]=@Name AND [Value]=@Value AND [RefType]=@Type",
                DataQuerier.CreateParameterCollection(new DbParameter[] {
					DataQuerier.CreateParameter("@Name", key), DataQuerier.CreateParameter("@Value", value),
					DataQuerier.CreateParameter("@Type", (int)refType)}),
                new DataCacheInformation("BackpackInfo"));
            if (table == null)
                return new IntCollection();
            else
            {
                IntCollection result = new IntCollection();
                foreach (DataRow row in table.Rows)
                {
                    DBHelper.ReadField(out int refID, row["RefID"]);
                    result.Add(refID);
                }
                return result;
            }
        }

        /// <summary>
        /// Searches objects with a specific backpack info with value.
        /// </summary>
        /// <param name="refType">The reference type.</param>
        /// <param name="value">The value.</param>
        /// <returns>List of reference IDs.</returns>
        public IntCollection FindObjectsWithBackpackInfoWithValue(BackpackInfoType refType, string value)
        {
            DataTable table = DataQuerier.ExecuteTable(@"SELECT [RefID] 
				FROM [BackpackInfo] 
				WHERE [Value]=@Value AND [RefType]=@Type",
                DataQuerier.CreateParameterCollection(new DbParameter[] {
					DataQuerier.CreateParameter("@Value", value), DataQuerier.CreateParameter("@Type", (int)refType)}),
                new DataCacheInformation("BackpackInfo"));
            if (table == null)
                return new IntCollection();
            else
            {
                IntCollection result = new IntCollection();
                foreach (DataRow row in table.Rows)
                {
                    DBHelper.ReadField(out int refID, row["RefID"]);
                    result.Add(refID);
                }
                return result;
            }
        }

        /// <summary>
        /// Copies the backpack infos of the source web entity to the destination web entity.
        /// </summary>
        /// <param name="refType">Reference type of the object.</param>
        /// <param name="destinationRefID">The destination reference ID.</param>
        /// <param name="sourceRefID">The source reference ID.</param>
        public void CopyBackpackInfos(BackpackInfoType refType, int destinationRefID, int sourceRefID)
        {
            // The source entries are merged into the destination. Destination keys that the source
            // lacks remain.
            StringObjectDictionary sourceSettings = ReadBackpackInfos(sourceRefID, refType);
            StoreBackpackInfos(destinationRefID, refType, sourceSettings);
        }

        #endregion

        #region " Keep Alive "

        /// <summary>
        /// Gets or sets the keep alive interval. A web project has to stored to be updated and looks like never used if not!
        /// </summary>
        public TimeSpan KeepAliveInterval
        {
            get { return this._keepAliveInterval; }
            set { this._keepAliveInterval = value; }
        }

        /// <summary>
        /// Determines if the keep alive function is active.
        /// </summary>
        public bool IsKeepAliveActive
        {
            get { return this._isKeepAliveActive; }
            set { this._isKeepAliveActive = value; }
        }

        /// <summary>
        /// Processes the keep alive action.
        /// </summary>
        /// <remarks>
        /// Idea taken from MS Office to detect that the program is still running, although it is closed.
        /// </remarks>
        public void ProcessKeepAlive()
        {
            // Keep-alive writes happen only while loaded and active, and at most once per
            // interval. For example, with a 60-second interval, calls at 0, 30 and 61 seconds
            // write at 0 and 61.
            if (IsLoaded && IsKeepAliveActive)
            {
                DateTime now = DateTime.Now;
                TimeSpan diff = now - _lastKeepAlive;
                if (diff > _keepAliveInterval)
                {
                    // The timestamp is updated before the database write. If the write throws, the
                    // next attempt still waits a full interval.
                    _lastKeepAlive = now;

                    // now update the table
                    using (IAdoNetUpdater updater = DataQuerier.CreateUpdater())
                    {
                        // A row is identified by user, machine and main window handle. Each open
                        // main window therefore keeps its own row, and CleanupKeepAlive can match
                        // the row to a live window.
                        updater.Open(new DataCacheInformation("KeepAlive"), string.Format(
							@"SELECT * 
								FROM [KeepAlive] WHERE 
								[User]='{0}' AND 
								[Computer]='{1}' AND 
								[MainWindowHandle]={2}", escapeSqlString(Settings.CurrentUserSamName), Environment.MachineName, LockManager.ActiveFormWindowHandle));
                        // Open a new row and make new settings
                        DataRow newRow = updater.CheckGetOrAddNewRow();
                        newRow["User"] = DBHelper.WriteField(Settings.CurrentUserSamName);
                        newRow["Computer"] = DBHelper.WriteField(Environment.MachineName);
                        newRow["MainWindowHandle"] = DBHelper.WriteField(LockManager.ActiveFormWindowHandle);
                        newRow["LastDate"] = DBHelper.WriteField(now);
                        updater.Update();
                    }
                }
            }
        }

        /// <summary>
        /// Cleans up the old keep alive entries.
        /// </summary>
        public void CleanupKeepAlive()
        {
            // only if loaded
            if (IsLoaded)
            {
                // first, delete all which are too old
                DataQuerier.ExecuteNonQuery(
                    String.Format(@"DELETE FROM [KeepAlive] 
						WHERE [LastDate] < {0}", DataQuerier.FormatDateOnly(DateTime.Now)),
                        new DataCacheInformation(DataCacheUsage.UpdateOnly, "KeepAlive"));

                // second, find all entries which belong to the calling machine
                DataTable table = DataQuerier.ExecuteTable(
                    String.Format(@"SELECT *
					FROM [KeepAlive] 
					WHERE [Computer]=@Machine"),
                        DataQuerier.CreateParameterCollection(new DbParameter[] {
							DataQuerier.CreateParameter("@Machine", Environment.MachineName)}),
                            new DataCacheInformation(DataCacheUsage.UpdateOnly, "KeepAlive"));
                if (table != null)
                {
                    string idsToDelete = string.Empty;
                    int deleteCount = 0;
                    foreach (DataRow row in table.Rows)
                    {
                        DBHelper.ReadField(out int mainHandle, row["MainWindowHandle"]);
                        DBHelper.ReadField(out int idKeepAlive, row["ID"]);
                        IntPtr mainWindowHandle = new IntPtr(mainHandle);
                        // IsWindow from user32 reports whether the handle still names a window. A
                        // handle that has been reused by another window counts as open.
                        bool windowIsOpen = IsWindow(mainWindowHandle);
                        // if the window is not found, delete the keep alive entry
                        if (!windowIsOpen)
                        {
                            // The IDs are gathered into one comma list and removed with a single
                            // statement. For example, IDs 4 and 9 give "DELETE ... IN (4,9)".
                            ++deleteCount;
                            if (idsToDelete.Length > 0)
                                idsToDelete += ",";
                            idsToDelete += Convert.ToString(idKeepAlive);
                        }
                    }
                    // The statement is skipped when nothing was gathered, since IN () would be
                    // invalid SQL.
                    if (deleteCount > 0)
                    {
                        string sqlDelete = string.Format("DELETE FROM [KeepAlive] WHERE [ID] IN ({0})", idsToDelete);
                        DataQuerier.ExecuteNonQuery(sqlDelete,
                            new DataCacheInformation(DataCacheUsage.UpdateOnly, "KeepAlive"));
                    }
                }
            }
        }

        /// <summary>
        /// IsWindow.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool IsWindow(IntPtr hWnd);

        #endregion

        #region " Readability Functions "

        /// <summary>
        /// Gets the data querier.
        /// </summary>
        public IAdoNetQuerier DataQuerier
        {
            get { return this._dataQuerier; }
        }

        /// <summary>
        /// Gets the current web project.
        /// </summary>
        public WebProject CurrentWebProject
        {
            get { return Host.Current.WebProject; }
        }

        /// <summary>
        /// Gets the meta info name for a form.
        /// </summary>
        public static string MetaInfoFormName
        {
            get { return "Form"; }
        }

        /// <summary>
        /// Gets the meta info name for a form style name.
        /// </summary>
        public static string MetaInfoFormArticleStyleName
        {
            get { return "Formular"; }
        }

        /// <summary>
        /// Gets the meta info name for a form style field.
        /// </summary>
        public static string MetaInfoFormStyleFieldName
        {
            get { return "Formular"; }
        }

        /// <summary>
        /// Gets the meta info name for a standard style name.
        /// </summary>
        public static string MetaInfoStandardName
        {
            get { return "Standard"; }
        }

        /// <summary>
        /// 'Smart objects' input web.
        /// </summary>
        public WebProject SmartObjectsWebProject
        {
            get
            {
                // The Active Objects project is its own bubble-chain target, so it returns itself
                // instead of loading a second copy of the same folder.
                if (this.IsSmartObjectWebProject)
                {
                    return this;
                }
                else if (this._smartObjectsWebProject == null)
                {
                    DirectoryInfo activeObjectsFolder = Host.Current.ActiveObjectsFolder;
                    if (activeObjectsFolder == null || !activeObjectsFolder.Exists)
                    {
                        // A missing folder and a folder without a valid web project are reported
                        // separately, so the message shows which precondition failed. When the
                        // folder setting itself is null, an empty path appears in the text.
                        throw new Exception(string.Format("The Active Objects folder '{0}' does not exists.",
                            activeObjectsFolder == null ? string.Empty : activeObjectsFolder.FullName));
                    }
                    else if (!new WebProjectHelper().IsValidWebPath(new FileOrDirectoryInfo(activeObjectsFolder)))
                    {
                        throw new Exception(string.Format("The Active Objects web project at '{0}' does not exists.",
                            activeObjectsFolder.FullName));
                    }
                    else
                    {
                        // A new instance comes from the host factory and is cached in
                        // _smartObjectsWebProject until Clear runs. Loading it calls Load on that
                        // instance. Because IsSmartObjectWebProject is true for that instance, it
                        // skips DoCheckOpen and cannot recurse into another Active Objects load.
                        this._smartObjectsWebProject = Host.Current.ManufactureNewWebProject();
                        // This is set before Load, so loading the shared Active Objects folder
                        // does not create folders that are missing there.
                        this._smartObjectsWebProject.Settings.AutoCreateMissingFolders = false;
                        this._smartObjectsWebProject.Load(new FileOrDirectoryInfo(activeObjectsFolder));
                    }
                }
                return this._smartObjectsWebProject;
            }
        }

        /// <summary>
        /// Current statistics of the web project.
        /// </summary>
        public WebProjectStatistics Statistics
        {
            get
            {
                WebProjectStatistics stat = new WebProjectStatistics(this);
                return stat;
            }
        }

        /// <summary>
        /// Determines if this is a Smart Object web project (= the Active Objects folder).
        /// </summary>
        public bool IsSmartObjectWebProject
        {
            get
            {
                // An unloaded project is never treated as the Active Objects project. This check
                // must come first, because the else branch reads Settings.BaseFolder, which needs
                // a loaded project. Without a folder setting, this is not the Active Objects project.
                if (IsEmpty)
                {
                    return false;
                }
                else
                {
                    if (Host.Current.ActiveObjectsFolder == null)
                        return false;
                    string asi = Host.Current.ActiveObjectsFolder.FullName;
                    string bfi = this.Settings.BaseFolder.FullName;
                    asi = asi.TrimEnd(new char[] { '\\', '/' }).ToLowerInvariant();
                    bfi = bfi.TrimEnd(new char[] { '\\', '/' }).ToLowerInvariant();
                    // The comparison is a prefix test on lowercased paths with trailing slashes
                    // removed. For example, an Active Objects folder of "C:\Prod\ActiveObjects\"
                    // and a base folder of "c:\prod\activeobjects" both reduce to
                    // "c:\prod\activeobjects" and match. Any Active Objects path that begins with
                    // this project's base folder text also returns true.
                    return asi.StartsWith(bfi);
                }
            }
        }

        /// <summary>
        /// Determines if the build state is set to modified (= is not up-to-date).
        /// </summary>
        public bool BuildStateModified
        {
            get
            {
                // The project counts as modified when the last modification is later than the last
                // build. Both values are read from the dynamic settings.
                return (ModifyDate > BuildDate);
            }
            set
            {
                // Setting true stamps the modify date, and setting false stamps the build date.
                // Neither value is cleared, and the property compares the two.
                if (value)
                    ModifyDate = DateTime.Now;
                else
                    BuildDate = DateTime.Now;
            }
        }

        /// <summary>
        /// Gets or sets the date the web project's content was modified the last time.
        /// </summary>
        public DateTime ModifyDate
        {
            get
            {
                return ConvertHelper.ToDateTime(Settings.DynamicSettings["ModifyDate"]);
            }
            set
            {
                Settings.DynamicSettings["ModifyDate"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the date the web project's content was built the last time. It should be written only after
        /// a full build and not for a single page, because of indexing the page access rights etc..
        /// </summary>
        public DateTime BuildDate
        {
            get
            {
                return ConvertHelper.ToDateTime(Settings.DynamicSettings["BuildDate"]);
            }
            set
            {
                Settings.DynamicSettings["BuildDate"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the date the web project's content was published the last time.
        /// </summary>
        public DateTime PublishDate
        {
            get
            {
                return ConvertHelper.ToDateTime(Settings.DynamicSettings["PublishDate"]);
            }
            set
            {
                Settings.DynamicSettings["PublishDate"] = value;
            }
        }

        /// <summary>
        /// Sets all project folder build states as 'modified'.
        /// </summary>
        public bool AllProjectFolderBuildStatesModified
        {
            // The value is pushed to every project folder, active or inactive and visible or not.
            // This property has only a setter.
            set
            {
                WebProjectFolderCollection projects = PageManager.GetAllProjectFolders(PageRetrieveActiveMode.ActiveAndInactive,
                    PageRetrieveVisibilityMode.VisibleAndInvisible);
                if (projects != null)
                {
                    foreach (WebProjectFolder prof in projects)
                    {
                        prof.BuildStateModified = value;
                    }
                }
            }
        }

        /// <summary>
        /// Manages all connected templates.
        /// </summary>
        public TemplateProjectsManager TemplateProjectsManager
        {
            get
            {
                // This getter and the manager getters below create their manager on first access
                // and keep it until Clear drops the reference.
                if (_templateProjectsManager == null)
                    _templateProjectsManager = new TemplateProjectsManager(this);
                return _templateProjectsManager;
            }
        }

        /// <summary>
        /// Manages the web project's backups.
        /// </summary>
        public WebProjectBackupManager BackupManager
        {
            get
            {
                if (_backupManager == null)
                    _backupManager = new WebProjectBackupManager(this);
                return _backupManager;
            }
        }

        /// <summary>
        /// Manages the change log of the current web project.
        /// </summary>
        public WebChangeLogManager ChangeLogManager
        {
            get
            {
                if (_changeLogManager == null)
                    _changeLogManager = new WebChangeLogManager(this);
                return _changeLogManager;
            }
        }

        /// <summary>
        /// Manages workflows and roles of a Producer.
        /// </summary>
        public WebWorkflowManager WorkflowManager
        {
            get
            {
                if (_workflowManager == null)
                    _workflowManager = new WebWorkflowManager(this);
                return _workflowManager;
            }
        }

        /// <summary>
        /// Manages all locks.
        /// </summary>
        public WebLockManager LockManager
        {
            get
            {
                if (_lockManager == null)
                    _lockManager = new WebLockManager(this);
                return _lockManager;
            }
        }

        /// <summary>
        /// Manages permissions.
        /// </summary>
        public WebPermissionManager PermissionManager
        {
            get
            {
                if (_permissionManager == null)
                    _permissionManager = new WebPermissionManager(this);
                return _permissionManager;
            }
        }

        /// <summary>
        /// Resides on top of other access control stuff like users, groups, roles, workflows and manages dynamic lists and validations for the current UI session.
        /// </summary>
        public WebAccessControlCentral AccessControlCentral
        {
            get
            {
                if (_accessControlCentral == null)
                    _accessControlCentral = new WebAccessControlCentral(this);
                return _accessControlCentral;
            }
        }

        /// <summary>
        /// Current context to the web project being manipulated by scripts.
        /// </summary>
        public WebScriptContext ScriptContext
        {
            get
            {
                if (_scriptContext == null)
                    _scriptContext = new WebScriptContext();
                return _scriptContext;
            }
        }

        /// <summary>
        /// Web Project settings manager.
        /// </summary>
        public WebProjectSettings Settings
        {
            get
            {
                // source settings
                if (_settings == null)
                {
                    _settings = new WebProjectSettings(this);
                    this._settings.ItemStored += delegate (object sender, EventArgs e) { clearInMemoryCache(); };
                    this._settings.ItemLoaded += delegate (object sender, EventArgs e) { clearInMemoryCache(); };
                }
                return _settings;
            }
        }

        /// <summary>
        /// Gets the web folder path.
        /// </summary>
        public DirectoryInfo ProjectFolderPath
        {
            get
            {
                // The folder is computed once per cache lifetime and stays null when no file is
                // present.
                if (this._cacheFor_ProjectFolderPath == null)
                {
                    if (_settingsFilePath != null && _settingsFilePath.Exists)
                    {
                        string dir = _settingsFilePath.DirectoryName;
                        if (dir != null)
                            dir = Path.GetFullPath(dir);
                        if (dir == null)
                            _cacheFor_ProjectFolderPath = null;
                        else
                            _cacheFor_ProjectFolderPath = new DirectoryInfo(dir);
                    }
                    else if (_databaseFilePath != null && _databaseFilePath.Exists)
                    {
                        string dir = _databaseFilePath.DirectoryName;
                        dir = PathHelper.Combine(dir, "..\\");
                        dir = Path.GetFullPath(dir);
                        _cacheFor_ProjectFolderPath = new DirectoryInfo(dir);
                    }
                    else
                        _cacheFor_ProjectFolderPath = null;
                }
                return _cacheFor_ProjectFolderPath;
            }
        }

        #region " Settings File: Config file (routed to sub-classes) "

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        public SmartConnectionString ConnectionString
        {
            get
            {
                // source settings
                if (_cacheFor_ConnectionString == null)
                {
                    LogCentral.Current.LogInfo("Getting connection string from alternative connection string.");
                    // With no database file, the fallback uses a null path in the log text and in
                    // the Jet helper.
                    _cacheFor_ConnectionString = this.Settings.ConfigSettings.AlternativeConnectionString;
                    if (SmartConnectionString.IsNullOrEmpty(_cacheFor_ConnectionString))
                    {
                        LogCentral.Current.LogInfo(string.Format("Getting connection string from MDB file '{0}'.", _databaseFilePath == null ? null : _databaseFilePath.FullName));
                        _cacheFor_ConnectionString = AdoNetOleDBQuerier.GetJetFilePathConnectionString(_databaseFilePath);
                    }
                }
                return _cacheFor_ConnectionString;
            }
        }

        #endregion

        /// <summary>
        /// Determines if the web project is loaded.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                // source cache
                if (_cacheFor_IsLoaded == null)
                {
                    // The result is computed once and cached until clearInMemoryCache runs. A
                    // settings file that exists is enough on its own. A database-only project also
                    // needs a querier, which Load creates inside its lock. For that reason Load
                    // calls Clear first, which resets the cached flag, before assigning the new
                    // paths.
                    _cacheFor_IsLoaded = ((this._settingsFilePath != null && _settingsFilePath.Exists)
                        || (this._databaseFilePath != null && _databaseFilePath.Exists && _dataQuerier != null));
                }
                // The cast is safe because the branch above always assigns a non-null value.
                return (bool)_cacheFor_IsLoaded;
            }
        }

        /// <summary>
        /// Determines if the web project is empty (= no loaded or not valid web path).
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return !IsLoaded;
            }
        }

        /// <summary>
        /// Manages all web elements.
        /// </summary>
        public WebPageItemManager PageItemManager
        {
            get
            {
                if (_pageItemManager == null)
                    _pageItemManager = new WebPageItemManager(this);
                return _pageItemManager;
            }
        }

        /// <summary>
        /// Manages everything around the attributes of this Producer web project.
        /// </summary>
        public WebAttributeManager AttributeManager
        {
            get
            {
                if (_attributeManager == null)
                    _attributeManager = new WebAttributeManager(this);
                return _attributeManager;
            }
        }

        /// <summary>
        /// Manages all web pages.
        /// </summary>
        public WebPageManager PageManager
        {
            get
            {
                if (_pageManager == null)
                    _pageManager = new WebPageManager(this);
                return _pageManager;
            }
        }

        /// <summary>
        /// Manages everything around the RSS processing of this Producer web project.
        /// </summary>
        public RssManager RssManager
        {
            get
            {
                if (_rssManager == null)
                    _rssManager = new RssManager(this);
                return _rssManager;
            }
        }

        /// <summary>
        /// Manages all web assets.
        /// </summary>
        public WebAssetManager AssetManager
        {
            get
            {
                if (_assetManager == null)
                    _assetManager = new WebAssetManager(this);
                return _assetManager;
            }
        }

        /// <summary>
        /// Manages all Producer dependencies.
        /// </summary>
        public WebDependencyManager DependencyManager
        {
            get
            {
                if (_dependencyManager == null)
                    _dependencyManager = new WebDependencyManager(this);
                return _dependencyManager;
            }
        }

        /// <summary>
        /// Manages all macros.
        /// </summary>
        public MacroManager MacroManager
        {
            get
            {
                if (_macroManager == null)
                    _macroManager = new MacroManager(this);
                return _macroManager;
            }
        }

        /// <summary>
        /// Manages all web styles.
        /// </summary>
        public WebStyleManager StyleManager
        {
            get
            {
                if (_styleManager == null)
                    _styleManager = new WebStyleManager(this);
                return _styleManager;
            }
        }

        /// <summary>
        /// Manages all web users.
        /// </summary>
        public WebUserManager UserManager
        {
            get
            {
                if (_userManager == null)
                    _userManager = new WebUserManager(this);
                return _userManager;
            }
        }

        /// <summary>
        /// The number that has been already accessed.
        /// </summary>
        public int LoadCount
        {
            get
            {
                object setting = Settings.DynamicSettings["General.LoadCount"];
                // A missing setting is read through DBHelper. A count that was never stored gives
                // whatever ReadField yields for null.
                DBHelper.ReadField(out int result, setting);
                return result;
            }
            set
            {
                Settings.DynamicSettings["General.LoadCount"] = value;
            }
        }

        /// <summary>
        /// Gets the primary template project.
        /// </summary>
        public TemplateProject PrimaryTemplateProject
        {
            get
            {
                // The first link marked primary is used. If none is marked, the result is null.
                foreach (WebSettingsTemplateLink link in Settings.TemplateLinks)
                {
                    if (link.IsPrimary)
                        return link.TemplateProject;
                }
                return null;
            }
        }

        /// <summary>
        /// Determines if the connection string is a Jet-database connection string used only by Microsoft Access.
        /// </summary>
        public bool IsMicrosoftAccessWebDatabase
        {
            get
            {
                if (_cacheFor_IsMicrosoftAccessWebDatabase == null)
                {
                    // The connection string counts as Access only when it names a Jet file that
                    // exists at the moment of the first check. The result is cached until the
                    // in-memory cache is cleared.
                    FileInfo filePath = AdoNetOleDBQuerier.TryExtractJetFilePath(ConnectionString);
                    _cacheFor_IsMicrosoftAccessWebDatabase = filePath != null && filePath.Exists;
                }
                return _cacheFor_IsMicrosoftAccessWebDatabase.Value;
            }
        }

        /// <summary>
        /// Microsoft Access database file path.
        /// </summary>
        public FileInfo MicrosoftAccessWebDatabaseFilePath
        {
            get
            {
                return AdoNetOleDBQuerier.TryExtractJetFilePath(ConnectionString);
            }
        }

        #endregion

        #region " Helper Methods "

        /// <summary>
        /// Checks if the web project is ok and no other problems exists (e.g. database offline).
        /// </summary>
        /// <param name="alert">Determines if messages shpuld be shown.</param>
        /// <param name="select">Determines if the failing objects shpuld be selected.</param>
        /// <returns>The result.</returns>
        internal bool DoCheckOpen(bool alert, bool select)
        {
            // A missing handler is an error, not a silent pass. Every regular Load therefore needs
            // a subscriber.
            if (this.CheckOpen == null)
            {
                throw new ApplicationException(Resources.Str_WebProject_ProvideAnEventHandlerForTheCheckOpenEvent);
            }
            WebProjectCheckOpenEventArgs eventArgs = new WebProjectCheckOpenEventArgs(alert, select);
            CheckOpen(this, eventArgs);
            return eventArgs.Success;
        }

        /// <summary>
        /// Setups the environment for changing the log file.
        /// </summary>
        /// <param name="logFilePath">The log file path.</param>
        /// <returns>File handling mode to apply for the log file.</returns>
        private FileMode setupLogFileEnvironment(FileInfo logFilePath)
        {
            FileMode fileMode;
            if (logFilePath.Exists)
            {
                // A log larger than the configured size is recreated empty. A smaller log is
                // opened for appending.
                if (logFilePath.Length > this.Settings.LogFileMaxSizeBytes)
                    fileMode = FileMode.Create;
                else
                    fileMode = FileMode.Open;
            }
            else
                fileMode = FileMode.Create;
            return fileMode;
        }

        /// <summary>
        /// Gets the log file full path.
        /// </summary>
        /// <param name="filePath">Log file path.</param>
        /// <param name="fileMode">File handling mode.</param>
        private void getLogFileFullPath(out string filePath, out FileMode fileMode)
        {
            // acquire a valid file name
            filePath = CompletePaths(this.Settings.LogFileFolder);
            fileMode = setupLogFileEnvironment(new FileInfo(filePath));
        }

        /// <summary>
        /// Gets a list of named macros.
        /// </summary>
        /// <returns>Array of name/value pairs.</returns>
        private Pair<string, string>[] doGetMacrosList(IEnumerable<string> names)
        {
            string valueReplacement;
            List<Pair<string, string>> result = new List<Pair<string, string>>();
            foreach (string name in names)
            {
                // A macro that CompletePaths leaves unchanged is reported as an empty value, not
                // as its own placeholder text. For example, "$(AssetSourceFilePath)" has no value
                // outside an editor context, so it is listed as empty.
                valueReplacement = "$(" + name + ")";
                string complete = CompletePaths(valueReplacement);
                if (complete == valueReplacement)
                    result.Add(new Pair<string, string>(name, string.Empty));
                else
                    result.Add(new Pair<string, string>(name, complete));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Doubles single quotes so that a value can be placed inside a quoted SQL string literal.
        /// </summary>
        /// <param name="value">The value to escape.</param>
        /// <returns>The escaped value, or NULL if the value is NULL.</returns>
        private static string escapeSqlString(string value)
        {
            // Null stays null. Only single quotes are doubled. For example, "O'Neil" becomes
            // "O''Neil".
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion

        #region " Event Helper Methods "

        /// <summary>
        /// Raises the <see cref="E:Loading"/> event.
        /// </summary>
        /// <param name="eventArgs">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void OnLoading(EventArgs eventArgs)
        {
            if (this.Loading != null)
                Loading(this, eventArgs);
        }

        /// <summary>
        /// Raises the <see cref="Loaded"/> event.
        /// </summary>
        /// <param name="eventArgs">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void OnLoaded(EventArgs eventArgs)
        {
            // The result is unused, but reading it evaluates IsSmartObjectWebProject while the
            // project is loaded.
            bool isSmartObjectWebProject = IsSmartObjectWebProject;
            // Clean up keep alive entries
            CleanupKeepAlive();

            // Renew locks
            LockManager.CleanupLocks();

            // cleanup old entries
            WebFileChangeManager fileChangeManager = new WebFileChangeManager(this);
            fileChangeManager.CleanupOldEntries();

            // ok
            clearInMemoryCache();
            if (this.Loaded != null)
                Loaded(this, eventArgs);
        }

        /// <summary>
        /// Raises the <see cref="Closing"/> event.
        /// </summary>
        /// <param name="eventArgs">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void OnClosing(EventArgs eventArgs)
        {
            if (this.Closing != null)
                Closing(this, eventArgs);
        }

        /// <summary>
        /// Raises the <see cref="Closed"/> event.
        /// </summary>
        /// <param name="eventArgs">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void OnClosed(EventArgs eventArgs)
        {
            if (this.Closed != null)
                Closed(this, eventArgs);
        }

        /// <summary>
        /// Raises the <see cref="WebEntityStored"/> event.
        /// </summary>
        /// <param name="eventArgs">The <see cref="WebEntityStoredEventArgs"/> instance containing the event data.</param>
        protected void OnWebEntityStored(WebEntityStoredEventArgs eventArgs)
        {
            if (this.WebEntityStored != null)
                WebEntityStored(this, eventArgs);
        }

        #endregion

        #region Scripting Functions

        /// <summary>
        /// Gets all attributes of this web project.
        /// </summary>
        [ProducerScripting()]
        public WebAttributeCollection Attributes
        {
            get
            {
                WebAttributeCollection result = AttributeManager.GetAttributes();
                return result;
            }
        }

        /// <summary>
        /// Gets all project folders.
        /// </summary>
        [ProducerScripting()]
        public WebProjectFolderCollection ProjectFolders
        {
            get
            {
                WebProjectFolderCollection result = PageManager.GetAllProjectFolders(
                    PageRetrieveActiveMode.ActiveAndInactive,
                    PageRetrieveVisibilityMode.VisibleAndInvisible);
                return result;
            }
        }

        /// <summary>
        /// Gets the WWW address if enabled. Otherwise null.
        /// </summary>
        [ProducerScripting()]
        public string WwwAddress
        {
            get
            {
                return this._settings.WwwAddress;
            }
        }

        /// <summary>
        /// Gets the title of the web.
        /// </summary>
        [ProducerScripting()]
        public string Title
        {
            get
            {
                return this._settings.Title;
            }
        }

        /// <summary>
        /// Compacts the repository.
        /// </summary>
        [ProducerScripting()]
        public void CompactDatabase()
        {
            AdoNetOleDBQuerier.CompactJetDatabase(ConnectionString);
        }

        #region " Folders "

        [ProducerScripting()]
        public string BaseFolder
        {
            get
            {
                // Null is returned before load or after Close instead of throwing. The other
                // folder properties below need loaded settings.
                if (this._settings != null && this._settings.BaseFolder != null)

                    return this._settings.BaseFolder.FullName;
                return null;
            }
        }

        [ProducerScripting()]
        public string MediaFolder
        {
            get
            {
                return this._settings.MediaFolder.FullName;
            }
        }

        [ProducerScripting()]
        public string MediaImagesFolder
        {
            get
            {
                return this._settings.MediaImagesFolder.FullName;
            }
        }

        [ProducerScripting()]
        public string MediaFilesFolder
        {
            get
            {
                return this._settings.MediaFilesFolder.FullName;
            }
        }

        [ProducerScripting()]
        public string OutputBaseFolder
        {
            get
            {
                return this._settings.OutputBaseFolder.FullName;
            }
        }

        [ProducerScripting()]
        public string TempFolder
        {
            get
            {
                return this._settings.TempFolder.FullName;
            }
        }

        [ProducerScripting()]
        public void NotifyFileCreated(string filePath)
        {
            DependencyManager.NotifyFileCreated(new FileInfo(filePath));
        }

        [ProducerScripting()]
        public void NotifyFileDeleted(string filePath)
        {
            DependencyManager.NotifyFileDeleted(new FileInfo(filePath));
        }

        #endregion

        #region " FTP "

        /// <summary>
        /// Adds a FTP command.
        /// </summary>
        /// <param name="command">FTP command.</param>
        [ProducerScripting()]
        public void AddPublishFtpCommand(string command)
        {
            // Each call creates and disposes its own operation manager for the script's current
            // versioning version.
            using (PublishFileOperationManager pfom = new PublishFileOperationManager(this, ScriptContext.ContextVersioningVersion))
            {
                pfom.AddTodoJobExecuteFtpCommand(command, false);
            }
        }

        /// <summary>
        /// Adds a FTP command with position.
        /// </summary>
        /// <param name="command">FTP command.</param>
        /// <param name="atTheVeryEnd">Determines if at the very end.</param>
        [ProducerScripting()]
        public void AddPublishFtpCommandEx(string command, bool atTheVeryEnd)
        {
            using (PublishFileOperationManager pfom = new PublishFileOperationManager(this, ScriptContext.ContextVersioningVersion))
            {
                pfom.AddTodoJobExecuteFtpCommand(command, atTheVeryEnd);
            }
        }

        [ProducerScripting()]
        public string FtpServerHostName
        {
            get
            {
                return this._settings.PrimaryPublishingServer.ServerName;
            }
        }

        [ProducerScripting()]
        public string FtpServerFolderName
        {
            get
            {
                return this._settings.PrimaryPublishingServer.ServerFolder;
            }
        }

        #endregion

        #region " Pages "

        /// <summary>
        /// Boots up a page that is NOT in the database.
        /// It makes only sense to use this if you want to render this page!
        /// </summary>
        [ProducerScripting()]
        public WebPage CreateNewPage()
        {
            WebPage result = PageManager.FactorNewPage();
            return result;
        }

        /// <summary>
        /// Gets a page object by ObjectID.
        /// </summary>
		/// <param name="objectID">Object ID.</param>
        [ProducerScripting()]
        public WebPage GetPageByObjectID(string objectID)
        {
            WebPage result = PageManager.GetPageByObjectID(objectID);
            return result;
        }

        /// <summary>
        /// Gets a page object by ID.
        /// </summary>
        [ProducerScripting()]
        public WebPage GetPageByID(int id)
        {
            WebPage result = PageManager.GetPageByID(id);
            return result;
        }

        /// <summary>
        /// Gets a page by backpack info. If more than one page fits this key/value combination, a InvalidProgramException
        /// will be thrown.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        [ProducerScripting()]
        public WebPage GetPageByBackpackInfo(string key, string value)
        {
            WebPage result = PageManager.GetPageByBackpackInfoKeyValue(key, value);
            return result;
        }

        /// <summary>
        /// Gets pages with a specific backpack info key. If key is null, all pages having that backpack info are
        /// returned.
        /// </summary>
        /// <param name="key">The key.</param>
        [ProducerScripting()]
        public WebPageCollection GetPagesWithBackpackInfoKey(string key)
        {
            WebPageCollection result = PageManager.GetPagesWithBackpackInfoKey(key);
            return result;
        }

        /// <summary>
        /// Gets all pages for a specific project folder ID.
        /// </summary>
        /// <param name="projectFolderID">Project folder ID.</param>
        [ProducerScripting()]
        public WebPageCollection GetAllPagesForProjectFolderID(int projectFolderID, bool onlyActive)
        {
            WebPageCollection result = PageManager.GetAllProjectFolderPagesDeep(projectFolderID,
                onlyActive ? PageRetrieveActiveMode.ActiveOnly : PageRetrieveActiveMode.ActiveAndInactive,
                PageRetrieveDirtyMode.DirtyAndClean);
            return result;
        }

        /// <summary>
        /// Gets the relative path from one page to another page.
        /// </summary>
        /// <param name="pathFrom">From page.</param>
        /// <param name="pathTo">To page.</param>
        [ProducerScripting()]
        public string GetRelativePathFromTo(string pathFrom, string pathTo)
        {
            return PageManager.GetRelativePathFromTo(pathFrom, pathTo);
        }

        #endregion

        #region " Articles "

        /// <summary>
        /// Boots up an article that is NOT in the database.
		/// It makes only sense to use this if you want to render this article!
        /// </summary>
        [ProducerScripting()]
        public WebArticle CreateNewArticle(string articleStyle, string areaName)
        {
            WebArticle result = new WebArticle(this);
            result.StyleName = articleStyle;
            result.AreaName = areaName;
            result.SetDefaultItemTemplate();
            return result;
        }

        /// <summary>
        /// Gets an article by an ObjectID.
        /// </summary>
        /// <param name="objectID">The object ID.</param>
        [ProducerScripting()]
        public WebArticle GetArticleByObjectID(string objectID)
        {
            IWebPageItem item = PageItemManager.GetPageItemByObjectID(objectID, VersioningVersion.CurrentVersion);
            // An item that is not an article gives null instead of a cast error.
            if (item is WebArticle)
                return item as WebArticle;
            return null;
        }

        /// <summary>
        /// Gets an article by ID.
        /// </summary>
        /// <param name="id">The ID.</param>
        [ProducerScripting()]
        public WebArticle GetArticleByID(int id)
        {
            IWebPageItem item = PageItemManager.GetPageItemByID(id, VersioningVersion.CurrentVersion);
            if (item is WebArticle)
                return item as WebArticle;
            return null;
        }

        /// <summary>
        /// Gets all articles with a specific ArticleStyle.
        /// </summary>
        /// <param name="styleName">Name of the article style.</param>
        [ProducerScripting()]
        public WebArticleCollection GetArticlesByStyleName(System.String styleName)
        {
            WebArticleCollection result = PageItemManager.GetPageItemsByArticleStyleName(styleName, VersioningVersion.CurrentVersion);
            return result;
        }

        /// <summary>
        /// Gets an article that has a specific backpack info with value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        [ProducerScripting()]
        public WebArticle GetArticleByBackpackInfo(string key, string value)
        {
            WebArticle result = PageItemManager.GetArticleByBackpackInfoKeyValue(key, value, VersioningVersion.CurrentVersion);
            return result;
        }

        /// <summary>
        /// Gets an article that has a specific backpack info with key.
        /// </summary>
        /// <param name="key">The key.</param>
        [ProducerScripting()]
        public WebArticleCollection GetArticlesWithBackpackInfoKey(string key)
        {
            WebArticleCollection result = PageItemManager.GetArticlesWithBackpackInfoKey(key, VersioningVersion.CurrentVersion);
            return result;
        }

        #endregion

        #region " File Assets "

        /// <summary>
        /// Imports a file into a new file asset and stores it.
        /// </summary>
        /// <param name="webProject">The web project.</param>
        /// <param name="sourceFilePath">Source file path.</param>
        /// <param name="destinationAssetCategory">Destination asset category.</param>
        /// <param name="linkDynamically">Creates link to the asset dynamically.</param>
        private static WebFileAsset doImportFileAsset(WebProject webProject, string sourceFilePath,
            WebAssetCategory destinationAssetCategory, bool linkDynamically)
        {
            // The imported asset is stored right away, so the new asset exists in the database
            // when the method returns.
            WebFileAsset result = new WebFileAsset(webProject);
            result.PerformFileOperation_Import(new FileInfo(sourceFilePath), destinationAssetCategory, linkDynamically);
            result.Store();
            return result;
        }

        [ProducerScripting()]
        public ProducerStringCollection GetRelativeFileAssetFolders()
        {
            ProducerStringCollection result = new ProducerStringCollection();
            string[] folders = AssetManager.GetRelativeFileAssetFolders();
            if (folders != null)
            {
                if (folders.Length > 0)
                    result.AddRange(folders);
            }
            return result;
        }

        [ProducerScripting()]
        public void CreateRelativeFileAssetFolder(string folderRelative)
        {
            FileOrDirectoryInfo dirFull = AssetManager.MakeRelativeFileAssetFolderAbsolute(folderRelative);
            ProducerFileHelper.CheckCreateFolder(dirFull.Directory);
        }

        [ProducerScripting()]
        public string GetAbsoluteFileAssetFolder(string folderRelative)
        {
            return AssetManager.MakeRelativeFileAssetFolderAbsolute(folderRelative).FullName;
        }

        /// <summary>
        /// Imports a file asset.
        /// </summary>
        /// <param name="sourcePath">Source file path.</param>
        /// <param name="destinationFolderRelative">Relative destination folder.</param>	
        /// <param name="linkDynamically">Creates link to the asset dynamically.</param>
        [ProducerScripting()]
        public WebFileAsset ImportFileAsset(string sourcePath, string destinationFolderRelative,
            bool linkDynamically)
        {
            return doImportFileAsset(this, sourcePath, AssetManager.GetFileAssetCategoryBySourceFolderRelative(destinationFolderRelative), linkDynamically);
        }

        /// <summary>
        /// Creates a new folder asset.
        /// </summary>
        [ProducerScripting()]
        public WebFolderAsset CreateFolderAsset()
        {
            WebFolderAsset result = new WebFolderAsset(this);
            return result;
        }

        /// <summary>
        /// Determines if a folder asset is present by absolute source folder.
        /// </summary>
        /// <param name="sourceFolderAbsolute">Source folder absolute.</param>
        [ProducerScripting()]
        public bool HasFolderAsset(string sourceFolderAbsolute)
        {
            // A null result and an empty object both count as absent.
            return !DBObjectBase.IsNullOrEmpty(AssetManager.GetFolderAssetBySourceFolder(sourceFolderAbsolute));
        }

        /// <summary>
        /// Gets a folder asset by its absolute source folder.
        /// </summary>
        /// <param name="sourceFolderAbsolute">Source folder absolute.</param>
        [ProducerScripting()]
        public WebFolderAsset GetFolderAssetBySourceFolder(string sourceFolderAbsolute)
        {
            return AssetManager.GetFolderAssetBySourceFolder(sourceFolderAbsolute);
        }

        /// <summary>
        /// Gets a folder asset by ID.
        /// </summary>
        [ProducerScripting()]
        public WebFolderAsset GetFolderAssetByID(int id)
        {
            WebFolderAsset result = AssetManager.GetFolderAssetByID(id);
            return result;
        }

        /// <summary>
        /// Gets a file asset by ObjectID.
        /// </summary>
		/// <param name="objectID">Object ID.</param>
        [ProducerScripting()]
        public WebFileAsset GetFileAssetByObjectID(string objectID)
        {
            WebFileAsset result = AssetManager.GetFileAssetByObjectID(objectID, VersioningVersion.CurrentVersion);
            return result;
        }

        /// <summary>
        /// Gets a file asset by ID.
        /// </summary>
        /// <param name="id">Asset ID.</param>
        [ProducerScripting()]
        public WebFileAsset GetFileAssetByID(int id)
        {
            WebFileAsset result = AssetManager.GetFileAssetByID(id, VersioningVersion.CurrentVersion);
            return result;
        }

        /// <summary>
        /// Gets an image asset by ObjectID.
        /// </summary>
		/// <param name="objectID">Object ID.</param>
        [ProducerScripting()]
        public WebImageAsset GetImageAssetByObjectID(string objectID)
        {
            WebImageAsset result = AssetManager.GetImageAssetByObjectID(objectID, VersioningVersion.CurrentVersion);
            return result;
        }

        /// <summary>
        /// Gets an image asset by ID.
        /// </summary>
        /// <param name="id">Asset ID.</param>
        [ProducerScripting()]
        public WebImageAsset GetImageAssetByID(int id)
        {
            WebImageAsset result = AssetManager.GetImageAssetByID(id, VersioningVersion.CurrentVersion);
            return result;
        }

        /// <summary>
        /// Gets the asset category by ID (number or ObjectID). You can use this convenience method if the ID is not every time
        /// of the same type.
        /// </summary>
        /// <param name="idOrObjectID">The ID or ObjectID.</param>
        [ProducerScripting()]
        public WebAssetCategory GetAssetCategoryByID(string idOrObjectID)
        {
            WebAssetCategory result = AssetManager.GetAssetCategoryByIDOrObjectID(idOrObjectID);
            return result;
        }

        /// <summary>
        /// Gets file assets by backpack info.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        [ProducerScripting()]
        public WebFileAsset GetFileAssetByBackpackInfo(string key, string value)
        {
            WebFileAsset result = AssetManager.GetFileAssetByBackpackInfoKeyValue(key, value,
                VersioningVersion.CurrentVersion);
            return result;
        }

        #endregion

        #region " Templates "

        /// <summary>
        /// Gets the used and connected template folders.
        /// </summary>
        [ProducerScripting()]
        public ProducerStringCollection GetAllConnectedTemplateProjectFolders()
        {
            ProducerStringCollection result = new ProducerStringCollection();
            foreach (WebSettingsTemplateLink link in this._settings.TemplateLinks)
            {
                result.Add(link.TemplateFolder.FullName);
            }
            return result;
        }

        /// <summary>
        /// Gets the connected template project link by a given template folder.
        /// </summary>
        /// <param name="templateFolder">The template folder.</param>
        /// <returns>Template project link or NULL if not found.</returns>
        [ProducerScripting()]
        public WebSettingsTemplateLink GetConnectedTemplateProjectByFolder(string templateFolder)
        {
            foreach (WebSettingsTemplateLink link in this._settings.TemplateLinks)
            {
                // Folder and symbolic-name lookups compare without regard to case and return the
                // first match.
                if (string.Compare(templateFolder, link.TemplateFolder.FullName, true) == 0)
                {
                    return link;
                }
            }
            return null;
        }

        /// <summary>
        /// Determines if a given template folder is already connected.
        /// </summary>
        /// <param name="templateFolder">The template folder.</param>
        [ProducerScripting()]
        public bool IsConnectedTemplateProjectByFolder(string templateFolder)
        {
            WebSettingsTemplateLink link = GetConnectedTemplateProjectByFolder(templateFolder);
            return (link != null);
        }

        /// <summary>
        /// Connects a new template project.
        /// </summary>
        /// <param name="templateFolder">Folder of the new template.</param>
        /// <param name="relativeOutputFolder">The relative output folder settings for the new template.</param>
        /// <param name="symbolicName">The symbolic name.</param>
        /// <param name="isPrimary">Determines if the template is primary.</param>
        /// <param name="useSharedFileAssets">Determines if shared file assets should be used.</param>
        [ProducerScripting()]
        public void ConnectTemplateProject(string templateFolder, string relativeOutputFolder, string symbolicName, bool isPrimary, bool useSharedFileAssets)
        {
            WebSettingsTemplateLink link = new WebSettingsTemplateLink(this._settings);
            string webFolder = PathHelper.SetBackSlashEnd(this._settings.BaseFolder.FullName, true);
            string templFolder = PathHelper.SetBackSlashEnd(templateFolder, true);
            // The template folder is stored relative to the project base folder. Both paths end in
            // a back slash so the relative path is computed between folders.
            string relativeFolder = PathHelper.GetRelativePath(webFolder, templFolder);
            // settings
            link.RawTemplateFolder = relativeFolder;
            link.RawOutputBaseFolder = relativeOutputFolder;
            link.SymbolicName = symbolicName;
            //
            link.IsPrimary = isPrimary;
            link.UseSharedAssetFiles = useSharedFileAssets;
            // A primary template always has an empty relative output folder and no shared assets,
            // whatever the caller passed.
            if (isPrimary)
            {
                link.RawOutputBaseFolder = String.Empty;
                link.UseSharedAssetFiles = false;
            }
            //
            this._settings.AddTemplateLink(link);
            // Connecting stores the settings immediately. The disconnect methods only remove the
            // link and do not call Store.
            this._settings.Store();
        }

        /// <summary>
        /// Disconnects a connected template project.
        /// </summary>
        /// <param name="templateFolder">The template folder.</param>
        [ProducerScripting()]
        public void DisconnectTemplateProjectByFolder(string templateFolder)
        {
            WebSettingsTemplateLink link = GetConnectedTemplateProjectByFolder(templateFolder);
            if (link != null)
            {
                this._settings.RemoveTemplateLink(link);
            }
            return;
        }

        /// <summary>
        /// Gets the symbolic names of the connected templates.
        /// </summary>
        [ProducerScripting()]
        public ProducerStringCollection GetAllConnectedTemplateProjectSymbolicNames()
        {
            ProducerStringCollection result = new ProducerStringCollection();
            foreach (WebSettingsTemplateLink link in this._settings.TemplateLinks)
            {
                result.Add(link.SymbolicName);
            }
            return result;
        }

        /// <summary>
        /// Gets the connected template project link by a given symbolic name.
        /// </summary>
        /// <param name="symbolicName">The symbolic name.</param>
        [ProducerScripting()]
        public WebSettingsTemplateLink GetConnectedTemplateProjectBySymbolicName(string symbolicName)
        {
            foreach (WebSettingsTemplateLink link in this._settings.TemplateLinks)
            {
                if (string.Compare(symbolicName, link.SymbolicName, true) == 0)
                {
                    return link;
                }
            }
            return null;
        }

        /// <summary>
        /// Determines if a given symbolic name is already connected.
        /// </summary>
        /// <param name="symbolicName">The symbolic name.</param>
        [ProducerScripting()]
        public bool IsConnectedTemplateProjectBySymbolicName(string symbolicName)
        {
            WebSettingsTemplateLink link = GetConnectedTemplateProjectBySymbolicName(symbolicName);
            return (link != null);
        }

        /// <summary>
        /// Determines if a given symbolic name is active.
        /// </summary>
        /// <param name="symbolicName">The symbolic name.</param>
        [ProducerScripting()]
        public bool IsConnectedActiveTemplateProjectBySymbolicName(string symbolicName)
        {
            foreach (WebSettingsTemplateLink link in this._settings.TemplateLinks)
            {
                // A name matches only when the link is also active. An inactive link with the same
                // name counts as not active.
                if (string.Compare(symbolicName, link.SymbolicName, true) == 0 && link.IsActive)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Disconnects a connected template project.
        /// </summary>
        /// <param name="symbolicName">The symbolic name.</param>
        [ProducerScripting()]
        public void DisconnectTemplateProjectBySymbolicName(string symbolicName)
        {
            WebSettingsTemplateLink link = GetConnectedTemplateProjectBySymbolicName(symbolicName);
            if (link != null)
            {
                _settings.RemoveTemplateLink(link);
            }
            return;
        }

        #endregion

        #endregion
        #region " IWebProjectLogFileWriter member exetension "

        /// <summary>
        /// Writes the text to the log file.
        /// The name of the log file is expanded with file path macros.
        /// </summary>
        /// <param name="textToWrite">The text to write.</param>
        public void WriteTextToLogFile(string textToWrite)
        {
            if (this.Settings.WantWriteLogFile)
            {
                FileMode fileMode;
                string filePath;

                // prepare file mode to write log file
                getLogFileFullPath(out filePath, out fileMode);

                // The log folder is created on demand before the file is opened.
                if (!string.IsNullOrEmpty(filePath) && !Directory.Exists(Path.GetDirectoryName(filePath)))
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));

                if (filePath != null)
                {
                    using (FileStream fs = new FileStream(filePath, fileMode))
                    {
                        using (StreamWriter writer = new StreamWriter(fs, Encoding.UTF8))
                        {
                            // The stream is moved to the end so that FileMode.Open appends. With
                            // Create, the file is already empty.
                            fs.Seek(0, SeekOrigin.End);
                            writer.WriteLine(textToWrite);
                        }
                    }
                }
            }
        }

        #region " Scripting Implementation "

        /// <summary>
        /// Gets the name of the script object.
        /// </summary>
        public string NameForScript
        {
            get
            {
                return "CurrentWeb";
            }
        }

        /// <summary>
        /// Gets an alternative name of the script object.
        /// </summary>
        public string AlternativeNameForScript
        {
            get
            {
                return "CurrentWebProject";
            }
        }

        #endregion

        #endregion

        #region Additional Implementations: NorvoFen.RuntimeBase.Code.Caching.IActivatableCache

        /// <summary>
        /// Gets or sets a value indicating whether the cache is active/enabled or is passive/disabled.
        /// </summary>
        bool NorvoFen.RuntimeBase.Code.Caching.IActivatableCache.IsCacheActive
        {
            get
            {
                // The cache always reports itself as active, and writes are ignored.
                return true;
            }
            set
            {
                // do nothing
            }
        }

        /// <summary>
        /// Clears this cache.
        /// </summary>
        void NorvoFen.RuntimeBase.Code.Caching.IActivatableCache.ClearCache()
        {
            lock (_thisLock)
            {
                // The shared host cache is cleared only for a loaded project, so empty instances
                // do not wipe caches that other projects use.
                if (IsLoaded)
                {
                    Host.Current.ApplicationCacheManager.ClearAll();
                }
            }
        }

        /// <summary>
        /// Gets the status information of this cache.
        /// </summary>
        Zeta.EnterpriseLibrary.Data.Caching.DataCacheManagerStatusInformation NorvoFen.RuntimeBase.Code.Caching.IActivatableCache.StatusInformation
        {
            get
            {
                // The status is always all zeros with MinValue, since this object holds no counted
                // entries.
                return new Zeta.EnterpriseLibrary.Data.Caching.DataCacheManagerStatusInformation(0, 0, 0, 0, 0, 0, DateTime.MinValue);
            }
        }
        #endregion

        #region " System Web File/Folder Handling "

        /// <summary>
        /// Additional filename subtrings that should be treated as a SYSTEM or HIDDEN file (ignore, not translate).
        /// </summary>
        public string[] AdditionalFileSubStringsToTreatAsSystemOrHidden
        {
            get
            {
                string temp = AttributeManager.GetGlobalAttribute("additional_file_substrings_to_treat_as_system_or_hidden");
                // Without the global attribute, only "thumbs.db" is treated as system or hidden.
                // When the attribute is set, it replaces that default entirely. Entries are split
                // on semicolons and empty entries are dropped. For example, "a;;b" gives "a" and
                // "b".
                if (string.IsNullOrEmpty(temp))
                    return new string[] { "thumbs.db" };
                else
                    return temp.Trim().Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// Additional foldername subtrings that should be treated as a SYSTEM or HIDDEN file (ignore, not translate).
        /// </summary>
        public string[] AdditionalFolderSubStringsToTreatAsSystemOrHidden
        {
            get
            {
                string temp = AttributeManager.GetGlobalAttribute("additional_folder_substrings_to_treat_as_system_or_hidden");
                // Without the attribute, no folder substrings are treated as system or hidden.
                if (string.IsNullOrEmpty(temp))
                    return new string[] { };
                else
                    return temp.Trim().Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            }
        }

        #endregion
    }
}
