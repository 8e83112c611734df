/*
 * Represents one web project folder and owns everything read from it. Load or QuickLoad validates
 * the path, builds the database information, replaces the shop connection guard and reloads the
 * dynamic and general settings. A full load also lets listeners veto the open before it marks the
 * project loaded and raises the loaded event. Managers and settings objects are created lazily by
 * their getters and dropped by Clear or ClearInMemoryCache, so the next access builds them against
 * whatever database is loaded then. Close waits for the shared thread pool, flushes and closes an
 * SQL CE database with retries and logging, then clears state and raises the closed event. A quick
 * load skips events, settings handlers, macro expansion and the open check, while CompletePaths
 * expands $(...) macros from two lazily built caches.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaAsync;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using Version = System.Version;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Configuration;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Database;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StylesCaching;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Publishing.ProducerHosting;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Symlinks;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Locking;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Cloud;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.KeepAlives;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.ProjectLocking;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Screenshots;
using NorvoFen.RuntimeBusinessLogic.Webbing.AccessControl;
using NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement;
using NorvoFen.RuntimeBase.App;
using Ralvenor.VoyagerLibrary.Common;
using ZetaShortPaths;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects
{
    /// <summary>
    /// The debugger shows an instance by its project folder, which is null until a load has set
    /// DatabaseInformation.
    /// </summary>
    [DebuggerDisplay("{BaseFolderPath}")]
    public sealed class WebProject : IWebProjectBase, IDisposable
    {
        /// <summary>
        /// Held only inside doLoad while DatabaseInformation, the shop guard and the general
        /// settings are replaced. No other member takes it, so reads elsewhere are not synchronised
        /// with a load.
        /// </summary>
        private readonly System.Threading.Lock _thisLock = new();

        /// <summary>
        /// Set to true at the very end of a successful doLoad and back to false by Clear. IsLoaded
        /// combines it with the presence of database information and the existence of the
        /// configuration file.
        /// </summary>
        private bool _isReallyLoaded;

        /// <summary>
        /// Written only after a load has completed and read only for the diagnostic data of
        /// CheckThrowHasDataQuerier. Clear leaves it untouched, so after a close it still holds the
        /// last successfully loaded path.
        /// </summary>
        private string _initiallyLoadedFromBaseFolderPath;

        private WebArticleManager _articleManager;
        private WidgetSelectionCacheManager _widgetSelectionCacheManager;
        private WebAssetManager _assetManager;
        private WebAttributeManager _attributeManager;
        /// <summary>
        /// Maps each application macro token, such as $(AppName), to its value. It is built on the
        /// first expansion and set back to null by ClearInMemoryCache.
        /// </summary>
        private Dictionary<string, string> _cacheForApplicationMacros;
        /// <summary>
        /// Maps each project macro token to its value. Like the application cache, it is filled on
        /// first use and set back to null by ClearInMemoryCache.
        /// </summary>
        private Dictionary<string, string> _cacheForWebProjectMacros;
        /// <summary>
        /// Memoised result of IsLoaded, where null means recompute. doLoad, Clear and
        /// ClearInMemoryCache reset it, so a value computed during a load does not survive into the
        /// loaded state.
        /// </summary>
        private bool? _cacheForIsLoaded;
        private CloudManager _cloudManager;
        private ProjectLockManager _projectLockManager;
        private WebDependencyManager _dependencyManager;
        private SymlinkArticlePropagationManager _symlinkArticlePropagationManager;
        private KeepAliveManager _keepAliveManager;
        private WebLockManager _lockManager;
        private WebPageManager _pageManager;
        private WebPermissionManager _permissionManager;
        private RssManager _rssManager;
        private WebProjectSettingsGeneral _settingsGeneral;
        private WebProjectSettingsDynamic _settingsGlobal;
        private WebProjectSettingsImages _settingsImages;
        private WebProjectSettingsLayout _settingsLayout;
        private WebProjectSettingsDynamic _settingsMachine;
        private WebProjectSettingsOutput _settingsOutput;
        private WebProjectSettingsPublishing _settingsPublishing;
        private WebProjectSettingsDynamic _settingsUser;
        private WebStyleManager _styleManager;
        private WebUserManager _userManager;

        /// <summary>
        /// These managers are created on first access of their public properties, each receiving
        /// this project as its owner.
        /// </summary>
        [AllowNull]
        [MaybeNull]
        private WebAccessControlCentral _accessControlCentral;

        [AllowNull]
        [MaybeNull]
        private WebContainerManager _containerManager;

        [AllowNull]
        [MaybeNull]
        private WebParagraphManager _paragraphManager;

        [AllowNull]
        [MaybeNull]
        private WebParagraphColumnManager _paragraphColumnManager;

        [AllowNull]
        [MaybeNull]
        private SymlinkParagraphColumnPropagationManager _symlinkParagraphColumnPropagationManager;

        [AllowNull]
        [MaybeNull]
        private SymlinkParagraphPropagationManager _symlinkParagraphPropagationManager;

        [AllowNull]
        [MaybeNull]
        private SymlinkContainerPropagationManager _symlinkContainerPropagationManager;

        private WebProjectSettingsConfigurationFile _settingsConfigFile;
        /// <summary>
        /// Holds the read-only widgets project that WidgetsWebProject loads on first use. Clear
        /// drops it, so the next access loads it again.
        /// </summary>
        private WebProject _widgetsWebProject;

        /// <summary>
        /// Per-load storage for arbitrary objects. ClearLifetimeStorages empties it, and both Clear
        /// and OnLoaded call that, so entries never outlive a load or close.
        /// </summary>
        public DictionaryEx<string, object> LoadedLifetimeObjectStorage { get; } = new();

        /// <summary>
        /// A fresh GUID for each instance, independent of the persisted UniqueID, which lives in
        /// the project settings and is shared by every instance opened on the same project.
        /// </summary>
        public string UniqueInstanceID { get; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Starts every instance in the empty state. Events is created first, and Context and
        /// ReadOnlyMode are set before Clear runs, because Clear reads Context and ReadOnlyMode
        /// through ClearInMemoryCache.
        /// </summary>
        public WebProject(WebProjectContext context, ReadOnlyMode readOnlyMode)
        {
            Events = new WebProjectEvents();
            // The instance keeps the object returned by Clone, not the caller's context, and uses
            // it for every later lookup of folders, caches and environments.
            Context = context.Clone();
            ReadOnlyMode = readOnlyMode;

            // With DatabaseInformation still null, HasDataQuerier and IsLoaded are false here, so
            // Clear only nulls fields. When a caching environment exists and the mode is Writable,
            // it also invalidates the shared memory cache.
            Clear();
        }

        public override string ToString()
        {
            // Returns an empty string instead of null while no project is loaded, because
            // BaseFolderPath is null then.
            return BaseFolderPath?.ToString() ?? string.Empty;
        }

        public WebProjectEvents Events { get; }

        /// <summary>
        /// Set by QuickLoad and Load before doLoad runs, and reset to false as the last step of
        /// Clear.
        /// </summary>
        internal bool IsQuickLoad { get; private set; } = false;

        /// <summary>
        /// True while a querier exists, while the project counts as loaded, or during a quick load.
        /// Clear checks it before touching DataQuerier so that an empty project does not throw.
        /// </summary>
        public bool HasDataQuerier => DatabaseInformation?.DataQuerier != null || IsLoaded || IsQuickLoad;

        public void CheckThrowHasDataQuerier()
        {
            // The exception carries the folder, the first loaded path and the empty, loaded,
            // quick-load and read-only states in its Data dictionary for diagnostics.
            if (!HasDataQuerier) { var projectFolderPath = BaseFolderPath; throw new DataQuerierNotAvailableException("Projekt ist nicht geladen.") { Data = { { "Detailed message", "Projekt hat keinen DataQuerier (d. h. die Data-Querier-Instanz ist NULL)." }, {
                        "Project folder path", projectFolderPath }, {
                        "Initially loaded from project folder path", _initiallyLoadedFromBaseFolderPath }, {
                        "Is empty", IsEmpty }, {
                        "Is loaded", IsLoaded }, {
                        "Is quick load", IsQuickLoad }, {
                        "Is read only", ReadOnlyMode } } }; }
        }

        /// <summary>
        /// Throws DataQuerierNotAvailableException through CheckThrowHasDataQuerier when no querier
        /// can be present.
        /// </summary>
        public IDataQuerier DataQuerier
        {
            get
            {
                CheckThrowHasDataQuerier();
                // The check can pass on IsQuickLoad alone, in which case a null
                // DatabaseInformation yields a null result instead of an exception.
                return DatabaseInformation?.DataQuerier;
            }
        }

        /// <summary>
        /// Compares two timestamps kept in the global dynamic settings. With ModifyDate at 10:00
        /// and BuildDate at 09:00 the project counts as modified. Equal timestamps count as not
        /// modified.
        /// </summary>
        public bool BuildStateModified
        {
            get { return ModifyDate > BuildDate; }
            set
            {
                // Setting true stamps ModifyDate with the current time, and setting false stamps
                // BuildDate. After setting false, BuildDate is at least the last ModifyDate while
                // the clock does not go back, so the getter returns false.
                if (value) ModifyDate = DateTime.Now;
                else BuildDate = DateTime.Now;
            }
        }

        /// <summary>
        /// Stored under the key "ModifyDate" in the global dynamic settings. Only this class reads
        /// it, and only through BuildStateModified.
        /// </summary>
        public DateTime ModifyDate
        {
            // ConvertHelper turns the raw settings value into a DateTime, so a missing key yields
            // whatever ConvertHelper returns for it.
            private get { return ConvertHelper.ToDateTime(SettingsDynamic["ModifyDate"]); }
            set { SettingsDynamic["ModifyDate"] = value; }
        }

        public DateTime DateCreated
        {
            get { return ConvertHelper.ToDateTime(SettingsDynamic["DateCreated"]); }
            set { SettingsDynamic["DateCreated"] = value; }
        }

        public DateTime BuildDate
        {
            get { return ConvertHelper.ToDateTime(SettingsDynamic["BuildDate"]); }
            internal set { SettingsDynamic["BuildDate"] = value; }
        }

        public DateTime PublishDate
        {
            get { return ConvertHelper.ToDateTime(SettingsDynamic["PublishDate"]); }
            set { SettingsDynamic["PublishDate"] = value; }
        }

        public int PublishCount
        {
            get { return ConvertHelper.ToInt32(SettingsDynamic["PublishCount"]); }
            set { SettingsDynamic["PublishCount"] = value; }
        }

        public int BuildCount
        {
            get { return ConvertHelper.ToInt32(SettingsDynamic["BuildCount"]); }
            set { SettingsDynamic["BuildCount"] = value; }
        }

        /// <summary>
        /// Reading can write: when the stored value is null or empty, a new GUID is generated,
        /// saved and flushed, and later reads return that stored value.
        /// </summary>
        public string UniqueID
        {
            get
            {
                var id = SettingsDynamic["UniqueID"];
                if(string.IsNullOrEmpty(id?.ToString()))
                {
                    // The "N" format gives 32 hex digits without hyphens. The chained assignment
                    // stores it and keeps it in id for the return.
                    id = SettingsDynamic["UniqueID"] = Guid.NewGuid().ToString("N");
                    SettingsDynamic.Flush();
                }

                return id.ToString();
            }
        }

        /// <summary>
        /// Write-only: it applies the same flag to every project folder across all active and
        /// visible modes, so each folder stamps its own modify or build date.
        /// </summary>
        public bool AllProjectFolderBuildStatesModified
        {
            set
            {
                // Null entries in the returned folder list are skipped rather than failing the
                // whole loop.
                PageManager.GetAllProjectFolders(PageActiveMode.All, PageVisibleMode.All).ForEach(pf =>
                                                                                                 {
                                                                                                     if (pf != null) pf.BuildStateModified = value;
                                                                                                 });
            }
        }

        /// <summary>
        /// Lazy getters, each creating its manager once and caching it. Clear and
        /// ClearInMemoryCache null the keep-alive, cloud, project lock and lock managers, so a
        /// later access builds fresh ones for the current load.
        /// </summary>
        public KeepAliveManager KeepAliveManager => _keepAliveManager ??= new KeepAliveManager(this);
        public CloudManager CloudManager => _cloudManager ??= new CloudManager(this);
        public NorvoFen.RuntimeBusinessLogic.ServerBackend.ProjectDbMonitoring.ProjectDbMonitoringManager ProjectDbMonitoringManager => _projectDbMonitoringManager ??= new(this);
        private NorvoFen.RuntimeBusinessLogic.ServerBackend.ProjectDbMonitoring.ProjectDbMonitoringManager _projectDbMonitoringManager;
        /// <summary>
        /// The project lock manager captures BaseFolderPath when it is created, so it is built anew
        /// after Clear to follow a different folder.
        /// </summary>
        public ProjectLockManager ProjectLockManager => _projectLockManager ??= new ProjectLockManager(this, BaseFolderPath);
        public WebLockManager LockManager => _lockManager ??= new WebLockManager(this);
        public WebAccessControlCentral AccessControlCentral => _accessControlCentral ??= new WebAccessControlCentral(this);
        /// <summary>
        /// Global dynamic settings back ModifyDate, DateCreated, BuildDate, PublishDate, the
        /// counters and UniqueID. The user and machine variants are reloaded alongside it in
        /// doLoad.
        /// </summary>
        public WebProjectSettingsDynamic SettingsDynamic => _settingsGlobal ??= new WebProjectSettingsDynamic(this, WebProjectSettingsDynamic.SettingsModes.Global, true);
        public WebProjectSettingsDynamic SettingsDynamicUser => _settingsUser ??= new WebProjectSettingsDynamic(this, WebProjectSettingsDynamic.SettingsModes.User, true);
        /// <summary>
        /// Private because only doLoad uses it, to reload the machine-scoped dynamic settings.
        /// </summary>
        private WebProjectSettingsDynamic SettingsDynamicUserMachine => _settingsMachine ??= new WebProjectSettingsDynamic(this, WebProjectSettingsDynamic.SettingsModes.Machine, true);
        /// <summary>
        /// Created on first access. Outside a quick load it gets the ItemStored and ItemLoaded
        /// handlers, which keep the layout, images, publishing and output settings in step with it.
        /// </summary>
        public WebProjectSettingsGeneral SettingsGeneral
        {
            get
            {
                if (_settingsGeneral == null)
                {
                    _settingsGeneral = new WebProjectSettingsGeneral(this);
                    // A quick load does not attach the handlers, so storing or loading the general
                    // settings there neither propagates nor clears caches.
                    if (!IsQuickLoad)
                    {
                        _settingsGeneral.ItemStored.Add(settingsGeneral_ItemStored);
                        _settingsGeneral.ItemLoaded.Add(settingsGeneral_ItemLoaded);
                    }
                }

                return _settingsGeneral;
            }
        }

        /// <summary>
        /// Derived each time from the configuration file path. A config file path
        /// D:\Sites\Demo\x.config gives D:\Sites\Demo, and null is returned while no database
        /// information is set.
        /// </summary>
        public DirectoryInfo BaseFolderPath
        {
            get
            {
                // A new DirectoryInfo is returned on every call, so its cached file-system state
                // is fresh each time.
                if (DatabaseInformation != null) return new DirectoryInfo(ZspPathHelper.GetDirectoryPathNameFromFilePath(DatabaseInformation.SafeConfigFilePath) ?? string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Needs database information, an existing configuration file and a completed doLoad. Once
        /// computed, the result stays cached until a reset, even if the file disappears afterwards.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                if (_cacheForIsLoaded == null)
                {
                    var info = DatabaseInformation;
                    // DatabaseInformation is copied to a local first so the null check and the
                    // property read use the same instance.
                    _cacheForIsLoaded = info != null && info.ConfigurationFileExists && _isReallyLoaded;
                }

                return _cacheForIsLoaded.GetValueOrDefault();
            }
        }

        public bool IsEmpty => !IsLoaded;

        public bool IsReadOnly => ReadOnlyMode == ReadOnlyMode.ReadOnly;

        /// <summary>
        /// True when the project lies in the widgets folder (compared lower-case, without trailing
        /// slashes); false for quick loads and while nothing is loaded.
        /// </summary>
        public bool IsWidgetWebProject
        {
            get
            {
                var widgetsFolder = Context.GlobalFolderEnvironment?.FolderStorageManager?.WidgetsFolder;
                var baseFolder = BaseFolderPath;
                if (IsQuickLoad || widgetsFolder == null || baseFolder == null || string.IsNullOrEmpty(baseFolder.FullName)) return false;

                // Trailing slashes are trimmed and both sides lower-cased before comparison. A
                // widgets folder "C:\W\Widgets\" and a base folder "c:\w\widgets\Item" become
                // "c:\w\widgets" and "c:\w\widgets\item", so the prefix test returns true.
                var widgetsFolderPath = widgetsFolder.FullName.TrimEnd('\\', '/').ToLowerInvariant();
                var baseFolderPath = baseFolder.FullName.TrimEnd('\\', '/').ToLowerInvariant();
                return baseFolderPath.StartsWith(widgetsFolderPath, StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// Process-wide: while set, a widgets project hands this project on as its non-widgets project.
        /// </summary>
        public static WebProject TemporaryNonWidgetsWebProject { get; set; }

        /// <summary>
        /// A writable, fully loaded widgets project leads to the temporary project when one is set, else to
        /// the environment's main project; every other project is its own non-widgets project.
        /// </summary>
        public WebProject NonWidgetsWebProject
        {
            get
            {
                if (!IsReadOnly && !IsQuickLoad && IsWidgetWebProject)
                {
                    // Falls back step by step: the process-wide temporary project, then the
                    // environment's project, then this project itself when neither is available.
                    return TemporaryNonWidgetsWebProject ?? Context.WebEnvironment?.Project ?? this;
                }

                return this;
            }
        }

        /// <summary>
        /// Null for quick loads, this project for a widgets project; else the project in the widgets folder,
        /// loaded read-only on first access and kept until Clear().
        /// </summary>
        public WebProject WidgetsWebProject
        {
            get
            {
                if (IsQuickLoad) return null;
                if (IsWidgetWebProject) return this;

                // Loaded once per load of this project. The field is assigned only after Load
                // returns, so a failed load leaves it null and the next access tries again.
                if (_widgetsWebProject == null)
                {
                    var widgetsFolder = Context.GlobalFolderEnvironment?.FolderStorageManager?.WidgetsFolder;
                    // A missing widgets folder and a folder without a valid web project are
                    // reported as separate exceptions with the folder path in the message.
                    if (widgetsFolder == null || !widgetsFolder.Exists)
                        throw new ZpRuntimeBusinessLogicException("Der Widgets-Ordner „" + widgetsFolder?.FullName + "“ wurde nicht gefunden.");

                    var path = new ZspFileOrDirectoryInfo(widgetsFolder.FullName);
                    if (!new WebProjectHelper().IsValidWebPath(path))
                        throw new ZpRuntimeBusinessLogicException("Im Widgets-Ordner „" + widgetsFolder.FullName + "“ liegt kein Webprojekt.");

                    // A full read-only load, not a quick load. The new instance therefore runs the
                    // open check and raises its loaded event, while its read-only mode keeps it
                    // from invalidating the shared memory cache or fetching hosting information.
                    var project = new WebProject(Context, ReadOnlyMode.ReadOnly);
                    project.Load(path);
                    _widgetsWebProject = project;
                }

                return _widgetsWebProject;
            }
        }

        /// <summary>
        /// A normal project leads to its widgets project; a widgets project and a quick load end the chain
        /// with null. An empty project throws.
        /// </summary>
        public WebProject GetNextWebProjectInBubbleChain()
        {
            // Trace: called on a normal project, this returns its widgets project. Called again on
            // that widgets project, it returns null, which ends the chain after one step.
            if (IsQuickLoad || IsWidgetWebProject) return null;
            if (IsEmpty) throw new ZpRuntimeBusinessLogicException("Das Projekt ist nicht geladen.");

            return WidgetsWebProject ?? throw new ZpRuntimeBusinessLogicException("Kein Widgets-Projekt vorhanden.");
        }

        /// <summary>
        /// Each manager is created on first access with this project as owner. DebuggerHidden keeps
        /// the debugger from stepping into these getters.
        /// </summary>
        [DebuggerHidden]
        public WebArticleManager ArticleManager => _articleManager ??= new WebArticleManager(this);
        [DebuggerHidden]
        public WebContainerManager ContainerManager => _containerManager ??= new WebContainerManager(this);
        [DebuggerHidden]
        public WebParagraphManager ParagraphManager => _paragraphManager ??= new WebParagraphManager(this);
        [DebuggerHidden]
        public WebParagraphColumnManager ParagraphColumnManager => _paragraphColumnManager ??= new WebParagraphColumnManager(this);
        [DebuggerHidden]
        public WebAttributeManager AttributeManager => _attributeManager ??= new WebAttributeManager(this);
        [DebuggerHidden]
        public WebPageManager PageManager => _pageManager ??= new WebPageManager(this);
        [DebuggerHidden]
        public WebPermissionManager PermissionManager => _permissionManager ??= new WebPermissionManager(this);
        [DebuggerHidden]
        public RssManager RssManager => _rssManager ??= new RssManager(this);
        [DebuggerHidden]
        public WebAssetManager AssetManager => _assetManager ??= new WebAssetManager(this);
        [DebuggerHidden]
        public WebDependencyManager DependencyManager => _dependencyManager ??= new WebDependencyManager(this);
        [DebuggerHidden]
        public SymlinkArticlePropagationManager SymlinkArticlePropagationManager => _symlinkArticlePropagationManager ??= new SymlinkArticlePropagationManager(this);
        [DebuggerHidden]
        public SymlinkParagraphColumnPropagationManager SymlinkParagraphColumnPropagationManager => _symlinkParagraphColumnPropagationManager ??= new SymlinkParagraphColumnPropagationManager(this);
        [DebuggerHidden]
        public SymlinkParagraphPropagationManager SymlinkParagraphPropagationManager => _symlinkParagraphPropagationManager ??= new SymlinkParagraphPropagationManager(this);
        [DebuggerHidden]
        public SymlinkContainerPropagationManager SymlinkContainerPropagationManager => _symlinkContainerPropagationManager ??= new SymlinkContainerPropagationManager(this);
        /// <summary>
        /// Building the style manager reads SettingsLayout, which loads the layout settings if
        /// needed. The layout and the variant are then looked up by their folder names, and every
        /// Context member is null-propagated.
        /// </summary>
        [DebuggerHidden]
        public WebStyleManager StyleManager => _styleManager ??= new WebStyleManager(new WebStyleManagerContext { WebProject = this, WidgetDownloader = Context?.WidgetDownloader, CachingEnvironment = Context?.CachingEnvironment, SearchContext = new NorvoFen.RuntimeBusinessLogic.Layouts.Scopes.FolderScopeSearchContext(Context?.GlobalFolderEnvironment, Context?.CachingEnvironment, Context?.PersistanceEnvironment).Set(this).Set(Context?.LayoutAndVariantLocator?.GetLayoutByFolderName(SettingsLayout.LayoutFolderName)).Set(Context?.LayoutAndVariantLocator?.GetVariantByFolderName(SettingsLayout.LayoutFolderName, SettingsLayout.VariantFolderName)) });
        [DebuggerHidden]
        public WebUserManager UserManager => _userManager ??= new WebUserManager(this);

        /// <summary>
        /// Set by doLoad and nulled by Clear. BaseFolderPath, IsLoaded, HasDataQuerier and
        /// DataQuerier are all derived from it.
        /// </summary>
        [DebuggerHidden]
        public ProjectDatabaseInformationBase DatabaseInformation { get; private set; }

        public WidgetSelectionCacheManager WidgetSelectionCacheManager => _widgetSelectionCacheManager ??= new WidgetSelectionCacheManager(this);

        /// <summary>
        /// Built from BaseFolderPath at first access and kept from then on.
        /// </summary>
        public WebProjectSettingsConfigurationFile SettingsConfigFile => _settingsConfigFile ??= WebProjectSettingsConfigurationFileExtensions.Create(BaseFolderPath);

        /// <summary>
        /// Loaded immediately on creation. Afterwards the ItemLoaded handler reloads it and the
        /// ItemStored handler stores it together with the general settings.
        /// </summary>
        public WebProjectSettingsLayout SettingsLayout
        {
            get
            {
                if (_settingsLayout == null)
                {
                    _settingsLayout = new WebProjectSettingsLayout(this);
                    _settingsLayout.Load();
                }

                return _settingsLayout;
            }
        }

        /// <summary>
        /// Unlike the layout, publishing and output settings, this one is not loaded on creation.
        /// It is only stored when the general settings are stored.
        /// </summary>
        public WebProjectSettingsImages SettingsImages => _settingsImages ??= new WebProjectSettingsImages(this);

        /// <summary>
        /// Same create-and-load pattern as SettingsLayout. OnLoaded reads it to find a desired
        /// hosting subdomain.
        /// </summary>
        public WebProjectSettingsPublishing SettingsPublishing
        {
            get
            {
                if (_settingsPublishing == null)
                {
                    _settingsPublishing = new WebProjectSettingsPublishing(this);
                    _settingsPublishing.Load();
                }

                return _settingsPublishing;
            }
        }

        public WebProjectSettingsOutput SettingsOutput
        {
            get
            {
                if (_settingsOutput == null)
                {
                    _settingsOutput = new WebProjectSettingsOutput(this);
                    _settingsOutput.Load();
                }

                return _settingsOutput;
            }
        }

        public ReadOnlyMode ReadOnlyMode { get; }
        /// <summary>
        /// MarkAsNeverPublished sets PublishDate to DateTime.MinValue, which makes this false.
        /// </summary>
        public bool WasEverPublished => PublishDate > DateTime.MinValue;
        public WantScreenshotOptions GetWantScreenshot()
        {
            // The screenshot wishes are kept per project folder by the helper. While nothing is
            // loaded the helper receives a null folder.
            return WebProjectScreenshotHelper.GetWantScreenshot(BaseFolderPath);
        }

        public void SetWantScreenshot(WantScreenshotOptions options)
        {
            WebProjectScreenshotHelper.MarkAsWantScreenshot(BaseFolderPath, options);
        }

        public void SetWantNoScreenshot()
        {
            WebProjectScreenshotHelper.MarkAsDoNotWantScreenshot(BaseFolderPath);
        }
        public WebProjectContext Context { get; }

        /// <summary>
        /// Replaced by doLoad and NotifyWantOnlineShopChanged, which close the previous guard
        /// first. Clear and doDispose close it without clearing the reference.
        /// </summary>
        public ShopConnectionPoolGuard ShopConnectionPoolGuard { get; private set; }

        /// <summary>
        /// Explicit interface implementation, so callers must cast to IDisposable or use a using
        /// statement to dispose.
        /// </summary>
        void IDisposable.Dispose()
        {
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            doDispose(true);
            // Take yourself off the Finalization queue
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer path passes false so that the close calls know they run without a dispose
        /// call.
        /// </summary>
        ~WebProject()
        {
            doDispose(false);
        }

        /// <summary>
        /// Disposes the RSS manager first, then closes the connection string guard and the shop
        /// guard, passing isDisposing through to both.
        /// </summary>
        private void doDispose(bool isDisposing)
        {
            clearAndDisposeCaches();

            DatabaseInformation?.SafeCloseConnectionStringGuard(isDisposing);
            ShopConnectionPoolGuard?.SafeClose(isDisposing);
        }

        /// <summary>
        /// Only the RSS manager holds something to dispose here. Other managers are just dropped by
        /// ClearInMemoryCache and Clear.
        /// </summary>
        private void clearAndDisposeCaches()
        {
            _rssManager?.CheckDispose();
        }

        /// <summary>
        /// Order matters: Clear resets IsQuickLoad to false, so the flag must be set after Clear
        /// and before doLoad, whose steps all branch on it.
        /// </summary>
        public void QuickLoad(ZspFileOrDirectoryInfo path)
        {
            Clear();
            // Set before doLoad so that the SettingsGeneral handlers, the open check and OnLoaded
            // all see the quick mode.
            IsQuickLoad = true;
            doLoad(path);
        }

        public void Load(ZspFileOrDirectoryInfo path)
        {
            Clear();
            IsQuickLoad = false;
            doLoad(path);
        }

        /// <summary>
        /// A failure after DatabaseInformation is set leaves it in place but _isReallyLoaded false,
        /// so the project reports not loaded even though queries may work.
        /// </summary>
        private void doLoad(ZspFileOrDirectoryInfo path)
        {
            // The path is validated before the lock, so an invalid path throws without changing
            // any state beyond the Clear that the caller already ran.
            if (!new WebProjectHelper().IsValidWebPath(path)) throw new ZpRuntimeBusinessLogicException("Der Pfad „" + path?.FullName + "“ ist kein gültiger Webprojekt-Pfad.");
            lock (_thisLock)
            {
                LogAndTraceHelper.LogInfo("Loading web project from path „" + path?.FullName + "“...");
                // A read-only project asks the factory for read-only database information, which
                // the later SQL CE close also relies on.
                DatabaseInformation = ProjectDatabaseInformationFactory.Create(Context?.CachingEnvironment, path, ReadOnlyMode == ReadOnlyMode.ReadOnly);
                DatabaseInformation?.Configure();
                // The old guard is closed with false before its replacement is created, so the
                // previous shop connection pool is released first.
                ShopConnectionPoolGuard?.SafeClose(false);
                ShopConnectionPoolGuard = new ShopConnectionPoolGuard(this.CreateShopContext());

                // A fresh general settings object is created here instead of through the
                // SettingsGeneral getter. The ItemStored and ItemLoaded handlers are attached
                // here the same way as in the getter, outside a quick load.
                _settingsGeneral = new WebProjectSettingsGeneral(this);
                if (!IsQuickLoad)
                {
                    _settingsGeneral.ItemStored.Add(settingsGeneral_ItemStored);
                    _settingsGeneral.ItemLoaded.Add(settingsGeneral_ItemLoaded);
                }
            }

            // Runs outside the lock, after the database information has been configured.
            DatabaseInformation?.CheckCreateConnectionStringGuard();

            // The global, user and machine dynamic settings are reloaded before the general
            // settings so that values such as UniqueID come from the new project.
            SettingsDynamic.Reload();
            SettingsDynamicUser.Reload();
            SettingsDynamicUserMachine.Reload();
            // If Load raises ItemLoaded, the attached handler reloads only the sub-settings that
            // already exist and then clears the in-memory caches.
            _settingsGeneral.Load();

            if (!IsQuickLoad)
            {
                // Listeners can veto the open. The SilentException leaves _isReallyLoaded false,
                // so IsLoaded stays false. Without a caching environment no check is made.
                if (Context?.CachingEnvironment != null && !doCheckOpen()) throw new SilentException();
            }

            // Something may have read IsLoaded during the load and cached false, so the cache is
            // reset before the flag becomes true.
            _cacheForIsLoaded = null;
            _isReallyLoaded = true;
            OnLoaded(EventArgs.Empty);

            // Recorded only after OnLoaded, so a load that throws earlier keeps the previous
            // value.
            _initiallyLoadedFromBaseFolderPath = path?.FullName;
            LogAndTraceHelper.LogInfo("Loaded web project from path „" + path?.FullName + "“.");
        }

        /// <summary>
        /// Without force, a quick-loaded project is left open. With or without force, a project
        /// that is not loaded returns immediately without events.
        /// </summary>
        public void Close(WaitFinishedInfo waitInfo, bool force = false)
        {
            if (!force)
            {
                if (IsQuickLoad)
                {
                    return;
                }
            }

            // A forced close of a quick load passes this check, because doLoad sets
            // _isReallyLoaded in quick mode too.
            if (!IsLoaded)
            {
                return;
            }

            // The folder is captured before Clear erases the settings, so the final log line can
            // still name it.
            var webProjectBaseFolder = SettingsGeneral.BaseFolder?.FullName;
            var databaseInformation = DatabaseInformation;
            LogAndTraceHelper.LogInfo("Closing web project „" + webProjectBaseFolder + "“...");
            // Pending thread-pool work finishes before listeners hear of the close and before the
            // database is flushed.
            ThreadPoolManager.Instance.WaitForFinished(waitInfo);
            OnClosing(EventArgs.Empty);
            // Only SQL CE databases get the extra wait, flush and close. Other database types go
            // straight to cache disposal and Clear.
            if (databaseInformation != null && databaseInformation.DatabaseType == WebDatabaseType.SqlCe)
            {
                var dbPath = databaseInformation.DatabaseFilePath?.FullName;
                var isReadOnly = ReadOnlyMode == ReadOnlyMode.ReadOnly;
                var sqlCeCloseAdditionalWaitSeconds = SqlCeHelper.CloseAdditionalWaitSeconds;

                // Waits only for writable projects and a positive setting. A value of 5 gives a
                // five-second limit, and a timeout is logged without stopping the close.
                if (!isReadOnly && sqlCeCloseAdditionalWaitSeconds > 0)
                {
                    var maxWaitDuration = TimeSpan.FromSeconds(sqlCeCloseAdditionalWaitSeconds);
                    if (SqlCeHelper.DurabilityLoggingEnabled)
                    {
                        LogAndTraceHelper.LogInfo($"[SQL CE] Waiting up to {sqlCeCloseAdditionalWaitSeconds}s for thread pool to become idle before flushing/closing SQL CE...");
                    }

                    var becameIdle = ThreadPoolManager.Instance.TryWaitForIdle(maxWaitDuration);
                    if (!becameIdle)
                    {
                        LogAndTraceHelper.LogError($"[SQL CE] Thread pool did not become idle within {sqlCeCloseAdditionalWaitSeconds}s before flushing SQL CE. Close continues; data durability may be affected.");
                        // Reading the pool status is wrapped separately so that a failure while
                        // gathering diagnostics cannot abort the close.
                        try
                        {
                            var threadPoolStatus = ThreadPoolManager.Instance.StatusInformation;
                            LogAndTraceHelper.LogWarn($"[SQL CE] ThreadPool status: activeThreads={threadPoolStatus.NumberOfActiveThreads}, inUse={threadPoolStatus.NumberOfThreadsInUse}, queued={threadPoolStatus.NumberOfQueuedWorkItems}, completed={threadPoolStatus.NumberOfCompletedWorkItems}, groups={threadPoolStatus.NumberOfWorkItemsGroups}.");
                            if (SqlCeHelper.DurabilityLoggingEnabled && !string.IsNullOrWhiteSpace(threadPoolStatus.QueueEntryNames))
                            {
                                LogAndTraceHelper.LogWarn("[SQL CE] Queue entries: " + threadPoolStatus.QueueEntryNames);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogAndTraceHelper.LogWarn(ex, "[SQL CE] Failed to retrieve thread pool status information.");
                        }
                    }
                }

                if (SqlCeHelper.DurabilityLoggingEnabled)
                {
                    LogAndTraceHelper.LogInfo("[SQL CE] Durability snapshot before flush/close:");
                    LogAndTraceHelper.LogInfo($"[SQL CE] waitInfo.WaitMode='{waitInfo?.WaitMode}', projectReadOnly='{ReadOnlyMode}'.");

                    var dbInfo = SqlCeHelper.DumpDatabaseFileInfo(dbPath, "[SQL CE] ");
                    LogAndTraceHelper.LogInfo(dbInfo);
                }

                // The finally block writes the after-flush file snapshot even if an exception
                // escapes the flush.
                try
                {
                    flushSqlCeDatabaseWithRetries(databaseInformation.DataQuerier);
                }
                finally
                {
                    if (SqlCeHelper.DurabilityLoggingEnabled)
                    {
                        LogAndTraceHelper.LogInfo("[SQL CE] Durability snapshot after flush:");
                        var dbInfo = SqlCeHelper.DumpDatabaseFileInfo(dbPath, "[SQL CE] ");
                        LogAndTraceHelper.LogInfo(dbInfo);
                    }

                }

                // A failed SQL CE close is logged as a warning and the close continues with cache
                // disposal and Clear.
                try
                {
                    SqlCeHelper.CloseSqlCe(dbPath, isReadOnly);
                }
                catch (Exception ex)
                {
                    LogAndTraceHelper.LogWarn(ex, "Failed to close SQL CE guard connection before closing project.");
                }
                finally
                {
                    if (SqlCeHelper.DurabilityLoggingEnabled)
                    {
                        LogAndTraceHelper.LogInfo("[SQL CE] Durability snapshot after guard close:");
                        var dbInfo = SqlCeHelper.DumpDatabaseFileInfo(dbPath, "[SQL CE] ");
                        LogAndTraceHelper.LogInfo(dbInfo);
                    }
                }
            }

            // The closed event is raised only after Clear, so listeners already see an empty
            // project.
            clearAndDisposeCaches();
            Clear();
            OnClosed(EventArgs.Empty);
            LogAndTraceHelper.LogInfo("Closed web project „" + webProjectBaseFolder + "“.");
        }

        /// <summary>
        /// Tries FlushDatabase up to the configured count. With 3 attempts and 500 ms, attempts 1
        /// and 2 log a warning and sleep, and attempt 3 logs an error and returns, so a failed
        /// flush never throws to the caller.
        /// </summary>
        private static void flushSqlCeDatabaseWithRetries(IDataQuerier dataQuerier)
        {
            if (dataQuerier == null)
            {
                LogAndTraceHelper.LogError("[SQL CE] Database querier is missing; database could not be flushed before closing the project.");
                return;
            }

            // With a count of zero or less the loop never runs and the database is neither flushed
            // nor is anything logged.
            var attempts = SqlCeHelper.CloseFlushRetryCount;
            var delayMilliseconds = SqlCeHelper.CloseFlushRetryDelayMilliseconds;

            for (var attempt = 1; attempt <= attempts; attempt++)
            {
                try
                {
                    dataQuerier.FlushDatabase();
                    LogAndTraceHelper.LogInfo($"[SQL CE] Flushed database before closing project (attempt {attempt} of {attempts}).");
                    return;
                }
                catch (Exception ex) when (attempt < attempts)
                {
                    // The exception filter sends every attempt but the last here, so only the
                    // final failure reaches the error branch.
                    LogAndTraceHelper.LogWarn(ex, $"[SQL CE] Failed to flush database before closing project (attempt {attempt} of {attempts}); retrying in {delayMilliseconds} ms.");
                    if (delayMilliseconds > 0)
                    {
                        System.Threading.Thread.Sleep(delayMilliseconds);
                    }
                }
                catch (Exception ex)
                {
                    LogAndTraceHelper.LogError(ex, $"[SQL CE] Failed to flush database before closing project after {attempts} attempt(s). Data durability may be affected.");
                    return;
                }
            }
        }

        /// <summary>
        /// Null or empty text and quick loads return the input unchanged. Otherwise application,
        /// project and time macros are replaced first when "$(" occurs, and LogCentral's file path
        /// macros run in both branches.
        /// </summary>
        public string CompletePaths(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            // In a quick load even the LogCentral file path macros are not expanded.
            if (IsQuickLoad) return text;

            if (text.Contains("$("))
            {
                text = expandApplicationMacros(text);
                text = expandWebProjectMacros(text);
                // One check for the common prefix covers $(Now), $(NowDate) and $(NowTime), so the
                // clock is read only when one of them can occur.
                if (text.Contains("$(Now"))
                {
                    DateTime now = DateTime.Now;
                    // Times use underscores instead of colons, giving forms like HH_mm_ss that are
                    // valid in Windows file names.
                    string newText = now.ToString("yyyy-MM-dd HH_mm_ss");
                    string newTextDate = now.ToString("yyyy-MM-dd");
                    string newTextTime = now.ToString("HH_mm_ss");
                    text = text.Replace("$(Now)", newText);
                    text = text.Replace("$(NowDate)", newTextDate);
                    text = text.Replace("$(NowTime)", newTextTime);
                }
                // LogCentral runs last, so it sees only tokens that neither macro table has
                // replaced.
                text = LogCentral.ExpandFilePathMacros(text);
                return text;
            }

            return LogCentral.ExpandFilePathMacros(text);
        }

        /// <summary>
        /// The values are a snapshot taken on the first call: machine, user, culture and
        /// online-module data stay fixed until ClearInMemoryCache drops the table.
        /// </summary>
        private string expandApplicationMacros(string text)
        {
            if (!IsQuickLoad)
            {
                if (text.Contains("$("))
                {
                    var sb = _cacheForApplicationMacros;
                    if (_cacheForApplicationMacros == null)
                    {
                        _cacheForApplicationMacros = new Dictionary<string, string>
                        {
                            { "$(AppName)", RuntimeBaseConfiguration.ApplicationTitle }
                        };
                        // Without an entry assembly location, the build date falls back to now and
                        // the version to new Version(), whose Major and Minor are 0 and whose
                        // Build is -1, giving "0.0" and "-1".
                        var dateBuilt= string.IsNullOrEmpty(ProducerAssemblyInformation.EntryAssemblyLocation)
                                           ? DateTime.Now
                                           : new FileInfo(ProducerAssemblyInformation.EntryAssemblyLocation).LastWriteTime;
                        var version = string.IsNullOrEmpty(ProducerAssemblyInformation.EntryAssemblyLocation)
                                          ? new Version()
                                          : ProducerAssemblyInformation.EntryAssemblyVersion;

                        sb = _cacheForApplicationMacros;
                        // Only Major and Minor are used: a version with Major 3 and Minor 7 gives
                        // "3.7". The build number appears separately as $(AppBuildNumber).
                        sb["$(AppVersion)"] = version.Major + "." + version.Minor;
                        // The full timestamp uses the invariant culture, while the short date and
                        // time forms below follow the current culture.
                        sb["$(AppBuildDateTime)"] = dateBuilt.ToString(CultureInfo.InvariantCulture);
                        sb["$(AppBuildDate)"] = dateBuilt.ToShortDateString();
                        sb["$(AppBuildTime)"] = dateBuilt.ToShortTimeString();
                        sb["$(AppBuildNumber)"] = version.Build.ToString(CultureInfo.InvariantCulture);
                        sb["$(AppBuildFlavour)"] = ProducerAssemblyInformation.ApplicationBuildFlavour;

                        sb["$(WindowsMachineName)"] = Environment.MachineName;
                        sb["$(WindowsUserName)"] = Environment.UserName;
                        sb["$(WindowsUserDomainName)"] = Environment.UserDomainName;
                        sb["$(NorvoFenOnlineModulesUserName)"] = SettingsGeneral.NorvoFenOnlineModulesUserName;
                        sb["$(NorvoFenOnlineModulesLoggedInUserToken)"] = SettingsGeneral.NorvoFenOnlineModulesLoggedInUserToken;

                        // Each module folder is the drive or share plus the directory of the
                        // assembly location, or null when SplitPath yields null.
                        sb["$(CallingModuleFolder)"] = ProducerAssemblyInformation.CallingAssemblyLocation.SplitPath()?.DriveOrShareAndDirectory;
                        sb["$(EntryModuleFolder)"] = ProducerAssemblyInformation.EntryAssemblyLocation.SplitPath()?.DriveOrShareAndDirectory;
                        sb["$(ExecutingModuleFolder)"] = ProducerAssemblyInformation.ExecutingAssemblyLocation.SplitPath()?.DriveOrShareAndDirectory;

                        // Each special folder goes through a helper that stores an empty string
                        // when the framework rejects the folder with an ArgumentException.
                        safeTryGetEnvironmentPath(sb, "$(AppDataFolder)", Environment.SpecialFolder.ApplicationData);
                        safeTryGetEnvironmentPath(sb, "$(CommonAppDataFolder)", Environment.SpecialFolder.CommonApplicationData);
                        safeTryGetEnvironmentPath(sb, "$(CookiesFolder)", Environment.SpecialFolder.Cookies);
                        safeTryGetEnvironmentPath(sb, "$(HistoryFolder)", Environment.SpecialFolder.History);
                        safeTryGetEnvironmentPath(sb, "$(InternetCacheFolder)", Environment.SpecialFolder.InternetCache);
                        safeTryGetEnvironmentPath(sb, "$(LocalAppDataFolder)", Environment.SpecialFolder.LocalApplicationData);
                        safeTryGetEnvironmentPath(sb, "$(MyPicturesFolder)", Environment.SpecialFolder.MyPictures);
                        safeTryGetEnvironmentPath(sb, "$(PersonalFolder)", Environment.SpecialFolder.MyDocuments);
                        safeTryGetEnvironmentPath(sb, "$(ProgramFilesFolder)", Environment.SpecialFolder.ProgramFiles);
                        safeTryGetEnvironmentPath(sb, "$(ProgramFilesCommonFolder)", Environment.SpecialFolder.CommonProgramFiles);
                        safeTryGetEnvironmentPath(sb, "$(SystemFolder)", Environment.SpecialFolder.System);

                        // Missing folder storage gives an empty string, so the token is removed
                        // from the text rather than left in place.
                        sb["$(InstallFolderPath)"] = Context?.GlobalFolderEnvironment?.FolderStorageManager?.RootInstallationFolder?.FullName ?? string.Empty;
                        sb["$(PackagingFolderPath)"] = Context?.GlobalFolderEnvironment?.FolderStorageManager?.PackagingFolder?.FullName ?? string.Empty;
                        sb["$(VersionNo)"] = ProducerAssemblyInformation.ApplicationBuildVersion.ToString();
                        sb["$(VersionDate)"] = ProducerAssemblyInformation.ApplicationBuildDate.ToString(CultureInfo.InvariantCulture);
                        sb["$(BuildFlavor)"] = ProducerAssemblyInformation.ApplicationBuildFlavour;
                        sb["$(VersionName)"] = LicenseManager.Instance.CurrentVersionName;

                        sb["$(OS)"] = Environment.OSVersion.VersionString;
                        sb["$(NetVersion)"] = Environment.Version.ToString();

                        sb["$(CurrentCulture)"] = CultureInfo.CurrentCulture.Name;
                        sb["$(CurrentUICulture)"] = CultureInfo.CurrentUICulture.Name;
                    }

                    // The loop stops as soon as no "$(" remains and skips keys that do not occur,
                    // so each present token is replaced once per key.
                    sb = _cacheForApplicationMacros;
                    if (sb != null)
                        foreach (var key in sb.Keys)
                        {
                            // Once all tokens are gone, the remaining keys are not examined at
                            // all.
                            if (!text.Contains("$(")) break;
                            if (!text.Contains(key)) continue;
                            text = text.Replace(key, sb[key]);
                        }
                }
            }

            return text;
        }

        /// <summary>
        /// A null dictionary is tolerated. Only ArgumentException is caught and logged, and any
        /// other exception from the lookup propagates.
        /// </summary>
        private static void safeTryGetEnvironmentPath(IDictionary<string, string> dic, string name, Environment.SpecialFolder specialFolder)
        {
            try
            {
                if (dic != null) dic[name] = Environment.GetFolderPath(specialFolder);
            }
            catch (ArgumentException ex)
            {
                LogAndTraceHelper.LogWarn(ex, $"Ignoring error when trying to get special folder path for „{specialFolder}“.");
                if (dic != null) dic[name] = string.Empty;
            }
        }

        /// <summary>
        /// Built once per cache lifetime from the general and output settings, the current user and
        /// the preview server environment. The same early-exit replacement loop as the application
        /// macros then applies.
        /// </summary>
        private string expandWebProjectMacros(string text)
        {
            if (!IsQuickLoad)
            {
                if (text.Contains("$("))
                {
                    Dictionary<string, string> sb;
                    if (_cacheForWebProjectMacros == null)
                    {
                        _cacheForWebProjectMacros = new Dictionary<string, string>
                        {
                            { "$(WebTitle)", SettingsGeneral.Title },
                            { "$(WebBaseFolder)", SettingsGeneral.WebFolder.FullName },
                            { "$(WebProjectFolder)", SettingsGeneral.BaseFolder?.FullName },
                            { "$(WebProjectConnectionString)", DatabaseInformation?.ConnectionString?.ToString() }
                        };

                        // Without a current user, all four user macros map to empty strings, so
                        // their tokens vanish from the text.
                        var user = SettingsGeneral.CurrentUser;
                        sb = _cacheForWebProjectMacros;
                        if (user == null)
                        {
                            sb["$(WebCurrentUserSamName)"] = string.Empty;
                            sb["$(WebCurrentUserDomainName)"] = string.Empty;
                            sb["$(WebCurrentUserEMail)"] = string.Empty;
                            sb["$(WebCurrentUserName)"] = string.Empty;
                        }
                        else
                        {
                            sb["$(WebCurrentUserSamName)"] = user.SamName;
                            sb["$(WebCurrentUserDomainName)"] = user.DomainName;
                            sb["$(WebCurrentUserEMail)"] = user.EMail;
                            sb["$(WebCurrentUserName)"] = user.NameIntelli;
                        }

                        sb["$(WebOutputBaseFolder)"] = SettingsOutput.GetOutputBaseFolder().FullName;
                        sb["$(WebPreviewBaseFolder)"] = SettingsOutput.GetPreviewBaseFolder().FullName;

                        // The virtual forms take the folder path, turn backslashes into forward
                        // slashes and then URL-encode it as a path with the system default
                        // encoding.
                        var sbValue = ZspPathHelper.ConvertBackSlashsToForwardSlashs(SettingsOutput.GetOutputBaseFolder().FullName);
                        sbValue = sbValue.UrlEncode(PathHelper.UrlEncoding.PathOnly, Encoding.Default);
                        sb["$(WebOutputBaseFolderVirtual)"] = sbValue;

                        sbValue = ZspPathHelper.ConvertBackSlashsToForwardSlashs(SettingsOutput.GetPreviewBaseFolder().FullName);
                        sbValue = sbValue.UrlEncode(PathHelper.UrlEncoding.PathOnly, Encoding.Default);
                        sb["$(WebPreviewBaseFolderVirtual)"] = sbValue;

                        var previewOutputWeberverEnvironment = this.Context?.PreviewOutputWebServerEnvironment;
                        sb["$(PreviewWebServerUrl)"] = previewOutputWeberverEnvironment?.InternalPreviewBaseFullAbsoluteUrl ?? string.Empty;
                        // Unlike $(PreviewWebServerUrl), these values may be null. String.Replace
                        // treats a null replacement as empty, so the token is removed.
                        sb["$(PreviewWebServerGetFileUrl)"] = previewOutputWeberverEnvironment?.PreviewWebServerGetFileUrl;

                        sb["$(OutputWebServerUrl)"] = previewOutputWeberverEnvironment?.ExternalPreviewBaseFullAbsoluteUrl;
                        sb["$(OutputWebServerRootUrl)"] = previewOutputWeberverEnvironment?.ExternalPreviewBaseFullRootAbsoluteUrl;
                    }

                    sb = _cacheForWebProjectMacros;
                    // No null check is needed here because the table was either built just above
                    // or still exists from an earlier call.
                    foreach (var key in sb.Keys)
                    {
                        if (!text.Contains("$(")) break;
                        if (!text.Contains(key)) continue;
                        text = text.Replace(key, sb[key]);
                    }
                }
            }

            return text;
        }

        /// <summary>
        /// Page macros are resolved first, because the general overload does not know them. Page
        /// output and preview paths are computed only when one of their tokens occurs.
        /// </summary>
        public string CompletePaths(string text, WebPage page, StoreInformation storeInformation)
        {
            if (IsQuickLoad) return text;
            var pageRelativeOutputPath = string.Empty;
            var pageRelativePreviewPath = string.Empty;
            // The plain token is no substring of its Virtual form, because the plain one ends with
            // "Path)". Replacing the plain forms first therefore leaves the Virtual tokens intact.
            if (text.Contains("$(PageRelativeOutputPath)")
                || text.Contains("$(PageRelativeOutputPathVirtual)"))
                pageRelativeOutputPath = PageManager.GetRelativePageOutputFilePath(page, this.GetLayout(), storeInformation.CloneAsOutputFlavor(OutputFlavor.Output)).FullName;
            if (text.Contains("$(PageRelativePreviewPath)")
                || text.Contains("$(PageRelativePreviewPathVirtual)"))
                pageRelativePreviewPath = PageManager.GetRelativePageOutputFilePath(page, this.GetLayout(), storeInformation.CloneAsOutputFlavor(OutputFlavor.Preview)).FullName;
            // The Virtual forms below reuse the computed relative path, converted to forward
            // slashes and URL-encoded the same way as the folder macros.
            if (text.Contains("$(PageRelativeOutputPath)")) text = text.Replace("$(PageRelativeOutputPath)", pageRelativeOutputPath);
            if (text.Contains("$(PageRelativePreviewPath)")) text = text.Replace("$(PageRelativePreviewPath)", pageRelativePreviewPath);

            if (text.Contains("$(PageRelativeOutputPathVirtual)"))
            {
                pageRelativeOutputPath = ZspPathHelper.ConvertBackSlashsToForwardSlashs(pageRelativeOutputPath);
                pageRelativeOutputPath = pageRelativeOutputPath.UrlEncode(PathHelper.UrlEncoding.PathOnly, Encoding.Default);
                text = text.Replace("$(PageRelativeOutputPathVirtual)", pageRelativeOutputPath);
            }

            if (text.Contains("$(PageRelativePreviewPathVirtual)"))
            {
                pageRelativePreviewPath = ZspPathHelper.ConvertBackSlashsToForwardSlashs(pageRelativePreviewPath);
                pageRelativePreviewPath = pageRelativePreviewPath.UrlEncode(PathHelper.UrlEncoding.PathOnly, Encoding.Default);
                text = text.Replace("$(PageRelativePreviewPathVirtual)", pageRelativePreviewPath);
            }

            // Anything left, such as application, project or time macros, is expanded by the
            // general overload.
            return CompletePaths(text);
        }

        /// <summary>
        /// Lists each known macro name with its current value. The two page path names are added
        /// only when the category has the LocalePreviewCommandLine flag.
        /// </summary>
        public IEnumerable<MyTuple<string, string>> GetMacrosList(MacroCategory category)
        {
            var names = new List<string>();
            names.AddRange(new[] { "WebOutputBaseFolder", "WebOutputBaseFolderVirtual", "PreviewWebServerUrl", "PreviewWebServerGetFileUrl", "WebPreviewBaseFolder", "WebPreviewBaseFolderVirtual", "AdminToolsFolder", "CommonAdminToolsFolder", "AppDataFolder", "CommonAppDataFolder", "CommonDocumentsFolder", "CookiesFolder", "HistoryFolder", "InternetCacheFolder", "LocalAppDataFolder", "MyPicturesFolder", "PersonalFolder", "ProgramFilesFolder", "ProgramFilesCommonFolder", "SystemFolder", "WindowsFolder", "AppName", "AppVersion", "AppBuildDate", "AppBuildTime", "AppBuildNumber", "AppBuildFlavour", "Now", "NowDate", "NowTime", "WebTitle", "WebBaseFolder", "WebProjectFolder", "WebCurrentUserSamName", "WebCurrentUserDomainName", "WebCurrentUserEMail", "WebCurrentUserName", "ZPRootFolder", "ZPPlugInsFolder", "ZPBackupFolder", "ZPApplicationsFolder", "ZPApplicationResourcesFolder", "ZPProjectsFolder", "ZPDocumentationFolder", "ZPStationaryFolder", "ZPLayoutsFolder", "ZPThemesFolder", "WindowsMachineName", "WindowsUserName", "WindowsUserDomainName", "CallingModuleFolder", "EntryModuleFolder", "ExecutingModuleFolder", "NorvoFenOnlineModulesUserName", "NorvoFenOnlineModulesLoggedInUserToken", "VersionNo", "VersionDate", "BuildFlavor", "IsDesktop", "UsedUILanguage2", "OS", "NetVersion", "CurrentCulture", "CurrentUICulture" });
            // HasFlag tests a bit, so a combined category that includes LocalePreviewCommandLine
            // also gets the page macros.
            if (category.HasFlag(MacroCategory.LocalePreviewCommandLine))
            {
                names.AddRange(new[] { "PageRelativeOutputPath", "PageRelativeOutputPathVirtual" });
            }

            return doGetMacrosList(names);
        }

        /// <summary>
        /// Invalidates the querier while DatabaseInformation still exists, then resets the load
        /// flags, closes the connection string guard, clears caches and storage, and nulls the
        /// managers and settings.
        /// </summary>
        public void Clear()
        {
            // HasDataQuerier is checked first because the DataQuerier getter throws when no
            // querier can be present.
            if (HasDataQuerier)
            {
                DataQuerier?.InvalidateData();
            }

            _cacheForIsLoaded = null;
            _isReallyLoaded = false;

            // The guard is closed before DatabaseInformation is dropped, because the reference
            // would otherwise be lost.
            DatabaseInformation?.SafeCloseConnectionStringGuard(false);

            // Runs while IsQuickLoad still has its old value, so clearing a quick load never
            // invalidates the shared memory cache.
            ClearInMemoryCache();
            ClearLifetimeStorages();

            DatabaseInformation = null;
            _settingsGeneral = null;
            _settingsGlobal = null;
            _settingsLayout = null;
            _settingsImages = null;
            _settingsMachine = null;
            _settingsOutput = null;
            _settingsPublishing = null;
            _settingsUser = null;
            _articleManager = null;
            _attributeManager = null;
            _pageManager = null;
            _permissionManager = null;
            _rssManager = null;
            _assetManager = null;
            _dependencyManager = null;
            _symlinkArticlePropagationManager = null;
            _styleManager = null;
            _userManager = null;
            _widgetSelectionCacheManager = null;
            _lockManager = null;
            _keepAliveManager = null;
            _cloudManager = null;
            _projectLockManager = null;
            _widgetsWebProject = null;
            // The guard is closed but the property keeps pointing at it until doLoad or
            // NotifyWantOnlineShopChanged replace it.
            ShopConnectionPoolGuard?.SafeClose(false);

            // Reset last, so every step above still sees the mode being cleared.
            IsQuickLoad = false;
        }

        /// <summary>
        /// Also called by Clear and by OnLoaded, so stored objects never carry over between loads.
        /// </summary>
        public void ClearLifetimeStorages()
        {
            LoadedLifetimeObjectStorage.Clear();
        }

        /// <summary>
        /// Unlike Clear, this keeps DatabaseInformation and the settings objects and drops only the
        /// macro tables, the IsLoaded cache and the manager instances.
        /// </summary>
        public void ClearInMemoryCache()
        {
            if (!IsQuickLoad)
            {
                // The shared memory cache belongs to the caching environment. It is invalidated
                // only for writable, fully loaded projects, so read-only instances such as the
                // widgets project leave it alone.
                if (Context?.CachingEnvironment != null && ReadOnlyMode == ReadOnlyMode.Writable)
                {
                    Context.CachingEnvironment?.MemCacheManager?.InvalidateData();
                }
            }

            // Dropping both macro tables makes the next CompletePaths rebuild them from the
            // current settings.
            _cacheForApplicationMacros = null;
            _cacheForWebProjectMacros = null;
            _cacheForIsLoaded = null;
            _articleManager = null;
            _attributeManager = null;
            _pageManager = null;
            _permissionManager = null;
            _rssManager = null;
            _assetManager = null;
            _dependencyManager = null;
            _symlinkArticlePropagationManager = null;
            _styleManager = null;
            _userManager = null;
            _lockManager = null;
            _keepAliveManager = null;
            _cloudManager = null;
            _projectLockManager = null;
        }

        /// <summary>
        /// Reloads only the dependent settings that already exist. Those not yet created will load
        /// fresh on their first access anyway.
        /// </summary>
        private void settingsGeneral_ItemLoaded(object sender, EventArgs e)
        {
            _settingsLayout?.Load();
            _settingsPublishing?.Load();
            _settingsOutput?.Load();

            ClearInMemoryCache();
        }

        /// <summary>
        /// Stores every dependent settings object that exists, including images, and then clears
        /// caches so that macros pick up the stored values.
        /// </summary>
        private void settingsGeneral_ItemStored(object sender, EventArgs e)
        {
            _settingsLayout?.Store();
            _settingsImages?.Store();
            _settingsPublishing?.Store();
            _settingsOutput?.Store();

            ClearInMemoryCache();
        }

#pragma warning disable CA1822
        /// <summary>
        /// Starts with Success true, so without listeners or objections the open is accepted. Any
        /// listener of NotifyCheckOpen can set it to false to veto the load.
        /// </summary>
        private bool doCheckOpen()
#pragma warning restore CA1822
        {
            if (!IsQuickLoad)
            {
                var eArgs = new WebProjectCheckOpenEventArgs { Success = true };
                Events.NotifyCheckOpen(this, eArgs);
                return eArgs.Success;
            }
            return true;
        }

        /// <summary>
        /// A name whose expansion leaves the token unchanged is listed with an empty value:
        /// "$(AppName)" yields the application title, while an unknown name returns "$(X)" and is
        /// listed as empty.
        /// </summary>
        private IEnumerable<MyTuple<string, string>> doGetMacrosList(IEnumerable<string> names)
        {
            var result = new List<MyTuple<string, string>>();

            foreach (var name in names)
            {
                var s1 = "$(" + name + ")";
                var s2 = CompletePaths(s1);
                // Returns an array, so callers cannot add to the list through the returned
                // enumerable.
                result.Add(new MyTuple<string, string>(name, s2 == s1 ? string.Empty : s2));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Does nothing for quick loads. Otherwise it queues background cleanup, resets caches and
        /// storage, raises Loaded, and for writable projects with a caching environment fetches
        /// hosting information.
        /// </summary>
        private void OnLoaded(EventArgs eventArgs)
        {
            if (!IsQuickLoad)
            {
                // The queued item reads KeepAliveManager and LockManager through their lazy
                // getters when it runs, so the ClearInMemoryCache just below does not leave it
                // without managers.
                ThreadPoolManager.Instance.QueueWorkItem("Web project loaded.",
                                                                       _ =>
                                                                       {
                                                                           KeepAliveManager.CleanupKeepAlive();
                                                                           LockManager.CleanupLocks();
                                                                           new TemporaryUsedFontsController(this).RemoveAllFonts(false);
                                                                       });

                ClearInMemoryCache();
                ClearLifetimeStorages();
                Events.NotifyLoaded(this, eventArgs);

                // A hosting information fetch is queued only when the publishing server names a
                // desired subdomain.
                if (Context?.CachingEnvironment != null && ReadOnlyMode == ReadOnlyMode.Writable)
                {
                    var desiredSubdomain = SettingsPublishing.PublishingServer?.ProducerHostingSettings.DesiredSubdomain;
                    if (desiredSubdomain != null)
                    {
                        new ProducerHostingServerInformationFetcher(this).FetchAsynchronously(AsynchronousMode.QueueUserWorkItem, desiredSubdomain);
                    }
                }
            }
        }

        /// <summary>
        /// Raised after the thread pool has finished and before the database is flushed, so
        /// listeners still see a loaded project.
        /// </summary>
        private void OnClosing(EventArgs eventArgs)
        {
            if (!IsQuickLoad)
            {
                Events.NotifyClosing(this, eventArgs);
            }
        }

        /// <summary>
        /// Raised only when IsQuickLoad is false at the time of the call.
        /// </summary>
        private void OnClosed(EventArgs eventArgs)
        {
            if (!IsQuickLoad)
            {
                Events.NotifyClosed(this, eventArgs);
            }
        }

        /// <summary>
        /// DateTime.MinValue is what WasEverPublished tests against.
        /// </summary>
        public void MarkAsNeverPublished()
        {
            PublishDate = DateTime.MinValue;
        }

        /// <summary>
        /// The new guard is built from a fresh shop context, so shop settings changed since the
        /// load take effect.
        /// </summary>
        internal void NotifyWantOnlineShopChanged()
        {
            ShopConnectionPoolGuard?.SafeClose(false);
            ShopConnectionPoolGuard = new ShopConnectionPoolGuard(this.CreateShopContext());
        }

        /// <summary>
        /// Rebuilds the guard only when it is missing or reports itself empty, so a working guard
        /// is kept.
        /// </summary>
        public void EnsureShopConnectionPoolGuard()
        {
            if (ShopConnectionPoolGuard == null || ShopConnectionPoolGuard.IsEmpty())
            {
                NotifyWantOnlineShopChanged();
            }
        }
    }
}
