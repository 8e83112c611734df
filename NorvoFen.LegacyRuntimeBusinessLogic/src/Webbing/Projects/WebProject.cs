/*
 * Represents one web project and is the hub that opens its database description, loads its
 * settings objects and lazily creates the managers that other code reaches through it. Load or
 * QuickLoad first empties the instance through Clear. Then doLoad builds the database information
 * and general settings, reloads the three dynamic settings stores and, for a full load, raises the
 * check-open and loaded events. Managers and most settings objects are created on first property
 * access and dropped again by Clear. Macro tables, the project folder path and the loaded flag are
 * cached until clearInMemoryCache resets them. A quick load skips event handlers, macro expansion,
 * background cleanup and most writes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Threading;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.Collections;
using ZetaLongPaths;
using ZetaLongPaths.Native;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.LegacyRuntimeBase;
using NorvoFen.LegacyRuntimeBase.ThreadPooling;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.FileChange;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Locking;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Styles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.KeepAlives;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Settings;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.AccessControl;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Cloud;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.StylesCaching;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.AppHost;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects
{
	/// <summary>
	/// Registers itself as an activatable cache so the host's cache manager can ask it to flush
	/// settings. Disposal removes that registration and closes the connection string guard.
	/// </summary>
	public sealed class WebProject : IActivatableCache, IDisposable
	{
		#region Constructors

		/// <summary>
		/// Read-only instances are clones or companions. They never register with the app cache
		/// manager, so they are not asked to flush through it and never clear the host's caches.
		/// </summary>
		internal WebProject(IRuntimeBusinessLogicHost host, bool isReadOnly)
		{
			this.Events = new WebProjectEvents();
			this._host = host;
			this._isReadOnly = isReadOnly;
			// Clear runs while every field is still null, so ClearCache finds nothing loaded and
			// persists nothing, and only the flags and caches are reset.
			Clear();
			if (!isReadOnly)
				AppCacheManager.SafeRegisterCache(host, this);
		}

		#endregion // Constructors
		#region Finalizers

		/// <summary>
		/// Runs only when Dispose was never called, and passes false so
		/// SafeCloseConnectionStringGuard gets the finalizer case.
		/// </summary>
		~WebProject()
		{
			doDispose(false);
		}

		#endregion // Finalizers

		#region Fields

		public const int QueryProviderSwitchThreshold = 0;

		private readonly IRuntimeBusinessLogicHost _host;

		/// <summary>
		/// Fixed at construction. Read-only projects skip cache registration, app cache clearing,
		/// SetAllPagesBuilt and the hosting information fetch in OnLoaded.
		/// </summary>
		private readonly bool _isReadOnly;

		/// <summary>
		/// Each manager field below stays null until its property is first read, and Clear sets it
		/// back to null.
		/// </summary>
		private WebAccessControlCentral _accessControlCentral;

		private WebAssetManager _assetManager;

		private WebAttributeManager _attributeManager;

		/// <summary>
		/// Maps macro names to values and is built on first expansion. Null means not built yet,
		/// and clearInMemoryCache sets it back to null so the next expansion reads current
		/// settings.
		/// </summary>
		private Dictionary<string, string> _cacheForApplicationMacros;

		/// <summary>
		/// Null means IsLoaded has not been computed since the last clearInMemoryCache.
		/// </summary>
		private bool? _cacheForIsLoaded;

		private ZlpDirectoryInfo _cacheForProjectFolderPath;

		private Dictionary<string, string> _cacheForWebProjectMacros;

		private CloudManager _cloudManager;

		private WebProjectSettingsConfigurationFile _configSettings;

		private ProjectDatabaseInformationBase _databaseInformation;

		private WebDependencyManager _dependencyManager;

		private InheritancePropagationManager _inheritancePropagationManager;

		/// <summary>
		/// True between QuickLoad and the next Clear. While it is set, event handlers, macro
		/// expansion and most side effects are skipped.
		/// </summary>
		private bool _isQuickLoad;

		/// <summary>
		/// Set only at the end of doLoad, so IsLoaded stays false while loading runs or when
		/// loading throws.
		/// </summary>
		private bool _isReallyLoaded;

		private KeepAliveManager _keepAliveManager;

		private WebLockManager _lockManager;

		private WebPageItemManager _pageItemManager;

		private PageItemSelectionCacheManager _pageItemSelectionCacheManager;

		private WebPageManager _pageManager;

		private WebParagraphManager _paragraphManager;

		private WebPermissionManager _permissionManager;

		private RssManager _rssManager;

		private WebProjectSettingsGeneral _settingsGeneral;

		private WebProjectSettingsDynamic _settingsGlobal;

		private WebProjectSettingsImages _settingsImages;

		private WebProjectSettingsLayout _settingsLayout;

		private WebProjectSettingsDynamic _settingsMachine;

		private WebProjectSettingsOutput _settingsOutput;

		private WebProjectSettingsPublishing _settingsPublishing;

		private WebProjectSettingsTemplateLink _settingsTemplateLink;

		private WebProjectSettingsDynamic _settingsUser;

		private WebStyleManager _styleManager;

		private TemplateProjectsManager _templateProjectsManager;

		private WebUserManager _userManager;

		/// <summary>
		/// Companion project that WidgetsWebProject loads from the host's widgets folder on first
		/// access. Clones share the same instance.
		/// </summary>
		private WebProject _widgetsWebProject;

		private WebImageAssetContentCopyOptimizingCacheController _imageAssetContentCopyOptimizingCacheController;

		/// <summary>
		/// Guards ClearCache and the first part of doLoad, so settings are not persisted while the
		/// database information is being replaced.
		/// </summary>
		private readonly object _thisLock = new object();

		#endregion // Fields

		#region Interfaces

		#region IActivatableCache interface

		/// <summary>
		/// Always reports active, and the setter ignores its value, so this cache cannot be
		/// switched off.
		/// </summary>
		bool IActivatableCache.IsCacheActive
		{
			get { return true; }
			set { /* Nothing to do here */ }
		}

		/// <summary>
		/// Does nothing after a quick load or while nothing is loaded.
		/// </summary>
		void IActivatableCache.ClearCache()
		{
			lock (this._thisLock)
			{
				if ((!this.IsQuickLoad) && (this.IsLoaded))
				{
					// The three dynamic settings stores are flushed before any cache is dropped,
					// so unsaved values reach storage first.
					this.SettingsDynamic.Persist();
					this.SettingsDynamicUser.Persist();
					this.SettingsDynamicUserMachine.Persist();

					// The selection cache manager exists only once PageItemSelectionCacheManager
					// has been read.
					if (_pageItemSelectionCacheManager != null)
						(_pageItemSelectionCacheManager as IActivatableCache).ClearCache();

					// Only writable projects clear the host-wide app cache, matching the
					// registration rule in the constructor.
					if ((!this.IsReadOnly) && (_host != null) && (_host.AppCacheManager != null))
						_host.AppCacheManager.ClearAll();
				}
			} // lock
		}

		#endregion // IActivatableCache interface

		#region IDisposable interface

		/// <summary>
		/// Suppresses the finalizer after disposing, so doDispose does not run a second time from
		/// the finalizer.
		/// </summary>
		void System.IDisposable.Dispose()
		{
			this.doDispose(true);
			System.GC.SuppressFinalize(this);
		}

		#endregion // IDisposable interface

		#endregion // Interfaces
		#region Methods

		/// <summary>
		/// Shared by Dispose and the finalizer. The unregister call mirrors the conditional
		/// registration in the constructor.
		/// </summary>
		private void doDispose(bool isDisposing)
		{
			if (!this._isReadOnly)
				AppCacheManager.SafeUnregisterCache(this._host, this);

			this.clearAndDisposeCaches();

			// isDisposing is passed on so the guard can tell an explicit dispose from
			// finalization.
			if (this._databaseInformation != null)
				this._databaseInformation.SafeCloseConnectionStringGuard(isDisposing);
		}

		/// <summary>
		/// Disposes these seven settings and manager objects. The remaining managers are simply
		/// dropped by Clear.
		/// </summary>
		private void clearAndDisposeCaches()
		{
			this._settingsGeneral.CheckDispose();
			this._attributeManager.CheckDispose();
			this._userManager.CheckDispose();
			this._pageManager.CheckDispose();
			this._permissionManager.CheckDispose();
			this._rssManager.CheckDispose();
			this._styleManager.CheckDispose();
		}

		#endregion // Methods

		#region Clone

		/// <summary>
		/// Clones this instance.
		/// </summary>
		public WebProject DeepCloneReadOnly()
		{
			// The clone comes from the host as read-only, so it is not registered with the app
			// cache manager. Flags and the widgets project reference are copied as they are. Each
			// static settings object is cloned on its own and stays null when the source's was
			// null. Managers are left unset, so the clone builds its own on first access.
			WebProject clone = this._host.ManufactureNewWebProject(true);

			clone._widgetsWebProject = this._widgetsWebProject;
			clone._isReallyLoaded = this._isReallyLoaded;
			clone._isQuickLoad = this._isQuickLoad;

			// Each Clone call receives this source instance as its argument.
			clone._settingsGeneral = ((this._settingsGeneral == null) ? null : this._settingsGeneral.Clone(this));
			clone._configSettings = ((this._configSettings == null) ? null : this._configSettings.Clone(this));
			clone._settingsLayout = ((this._settingsLayout == null) ? null : this._settingsLayout.Clone(this));
			clone._settingsImages = ((this._settingsImages == null) ? null : this._settingsImages.Clone(this));
			clone._settingsPublishing = ((this._settingsPublishing == null) ? null : this._settingsPublishing.Clone(this));
			clone._settingsOutput = ((this._settingsOutput == null) ? null : this._settingsOutput.Clone(this));
			clone._settingsTemplateLink = ((this._settingsTemplateLink == null) ? null : this._settingsTemplateLink.Clone(this));

			// The database information is cloned against the source's configuration file settings.
			// It is then configured for the clone's widget status, which IsWidgetWebProject
			// computes from the clone's general settings.
			clone._databaseInformation = ((this._databaseInformation == null) ? null : this._databaseInformation.Clone(this._host, this, this._configSettings));
			if (clone._databaseInformation != null)
				clone._databaseInformation.Configure(clone.IsWidgetWebProject);
			
			// The clone gets this same events object, not a copy, so handlers attached to the
			// source also receive notifications raised through the clone.
			clone.Events = this.Events;

			return clone;
		}

		#endregion

		#region Precalculated values

		/// <summary>
		/// Reads one stored string keyed by object ID and name from the PrecalculatedValue table.
		/// Single quotes in both keys are doubled before they go into the SQL text, so the name
		/// it's becomes 'it''s' in the WHERE clause.
		/// </summary>
		public string GetPrecalculatedValue(IUniqueStoreID obj, string name)
		{
			if (obj == null)
				throw new ArgumentException("Unique store object is NULL.");
			if (string.IsNullOrEmpty(obj.UniqueStoreID))
				throw new ArgumentException("Unique store object's ID is NULL or empty.");
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("Name is NULL or empty.");

			object resultObject = DataQuerier.
					ExecuteValue(string.Format(@"SELECT [Value]
					FROM [PrecalculatedValue]
					WHERE [RefUniqueStoreID]='{0}' AND [Name]='{1}'", obj.UniqueStoreID.Replace("'", "''"), name.Replace("'", "''")
                    ), new DataCacheInformation("PrecalculatedValue"));

			// A null result means no row matched. Otherwise DBHelper.ReadField converts the
			// database value to a string.
			if (resultObject == null)
				return null;
			else
			{
				string result;
				DBHelper.ReadField(out result, resultObject);
				return result;
			}
		}

		/// <summary>
		/// Acts as an upsert. The updater opens the rows matching the same key pair that
		/// GetPrecalculatedValue uses, and CheckGetOrAddNewRow returns the existing row or a new
		/// one. Every column is then overwritten, including DateCreated, so it holds the time of
		/// the latest write rather than the first.
		/// </summary>
		public void SetPrecalculatedValue(IUniqueStoreID obj, string name, string value)
		{
			if (obj == null)
				throw new ArgumentException("Unique store object is NULL.");
			if (string.IsNullOrEmpty(obj.UniqueStoreID))
				throw new ArgumentException("Unique store object's ID is NULL or empty.");
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("Name is NULL or empty.");

			DataCacheInformation info = new DataCacheInformation("PrecalculatedValue");
			using (IAdoNetUpdater updater = DataQuerier.CreateUpdater())
			{
				updater.Open(info, string.Format(
					@"SELECT *
						FROM [PrecalculatedValue]
						WHERE [RefUniqueStoreID]='{0}' AND [Name]='{1}'", obj.UniqueStoreID.Replace("'", "''"), name.Replace("'", "''")));

				DataRow row = updater.CheckGetOrAddNewRow();
				row["RefUniqueStoreID"] = DBHelper.WriteField(obj.UniqueStoreID);
				row["Name"] = DBHelper.WriteField(name);
				row["Value"] = DBHelper.WriteField(value);
				row["DateCreated"] = DBHelper.WriteField(DateTime.Now);

				// Disposing the updater at the end of the using block releases it even when Update
				// throws.
				updater.Update(IdentityControl.RefreshInformation);
			}
		}

		#endregion

		#region Loading

		/// <summary>
		/// The flag is set after Clear, because Clear resets it to false, and before doLoad, which
		/// reads it to skip handlers and events.
		/// </summary>
		public void QuickLoad(ZlpFileOrDirectoryInfo path)
		{
			Clear();
			this._isQuickLoad = true;
			doLoad(path);
		}

		/// <summary>
		/// Clear first empties any previous state and persists that state's dynamic settings if it
		/// was loaded.
		/// </summary>
		public void Load(ZlpFileOrDirectoryInfo path)
		{
			Clear();
			this._isQuickLoad = false;
			doLoad(path);
		}

		/// <summary>
		/// The order matters. The database information must exist and be configured before any
		/// settings object reads from it. The dynamic settings are reloaded before the general
		/// settings are loaded, and the connection string guard is created last. _isReallyLoaded is
		/// set only after all of this succeeds, so an exception leaves the project reported as not
		/// loaded.
		/// </summary>
		private void doLoad(ZlpFileOrDirectoryInfo path)
		{
			// An invalid path throws here, after Clear has already emptied the instance.
			if (!new WebProjectHelper().IsValidWebPath(this._host, path))
				throw new Exception(string.Format(Resources.WebProject_doLoad_NoValidPath, path.FullName));

			lock (this._thisLock)
			{
				LogCentral.Current.LogInfo(string.Format("Loading web project from path '{0}'...", path.FullName));

				this._databaseInformation = ProjectDatabaseInformationFactory.Create(this._host, this, path);
				// IsWidgetWebProject reads SettingsGeneral, which creates a general settings
				// object if none exists yet.
				this._databaseInformation.Configure(this.IsWidgetWebProject);

				this._settingsGeneral = new WebProjectSettingsGeneral(this._host, this);
				// Handlers are attached only for full loads. In a quick-loaded project, loading or
				// storing general settings therefore does not reload or store the other settings
				// objects.
				if (!IsQuickLoad)
				{
					this._settingsGeneral.ItemStored.Add(settingsGeneral_ItemStored);
					this._settingsGeneral.ItemLoaded.Add(settingsGeneral_ItemLoaded);
				}
			} // lock

			this.SettingsDynamic.Reload();
			this.SettingsDynamicUser.Reload();
			this.SettingsDynamicUserMachine.Reload();

			// The general settings load raises ItemLoaded, which reloads any sub-settings that
			// already exist and clears the in-memory caches.
			this._settingsGeneral.Load();
			this._databaseInformation.CheckCreateConnectionStringGuard();

			// The check-open notification is raised only for full loads of a main project that has
			// a host.
			if (!this.IsQuickLoad && this._host != null && !this.IsWidgetWebProject)
				doCheckOpen();

			this._isReallyLoaded = true;
			OnLoaded(EventArgs.Empty);

			LogCentral.Current.LogInfo(string.Format("Loaded web project from path '{0}'.", path.FullName));
		}

		/// <summary>
		/// Does nothing for quick-loaded or unloaded projects.
		/// </summary>
		public void Close(bool isDuringApplicationExit = false, bool waitForThreadPoolToFinish = true)
		{
			if (!this.IsQuickLoad && this.IsLoaded)
			{
				// The base folder path is read before Clear, which drops the settings object it
				// comes from.
				string baseFolderPath = this.SettingsGeneral.BaseFolder.FullName;
				LogCentral.Current.LogInfo(string.Format("Closing web project '{0}'...", baseFolderPath));

				this._settingsGeneral.Close();

				// Waiting here lets queued work, such as the cleanup started in OnLoaded, finish
				// while the managers still exist. Passing false skips the wait.
				if (waitForThreadPoolToFinish)
					this._host.ThreadPoolManager.WaitForFinished();

				OnClosing(EventArgs.Empty);
				// Disposal comes before Clear, because Clear sets the fields to null and these
				// objects could no longer be reached.
				clearAndDisposeCaches();
				Clear();
				OnClosed(EventArgs.Empty);

				LogCentral.Current.LogInfo(string.Format("Closed web project '{0}'.", baseFolderPath));
			}
		}

		#endregion // Loading

		#region WebState

		/// <summary>
		/// Stored in the global dynamic settings under BuildDate. Only code in this assembly can
		/// set it, for example through BuildStateModified.
		/// </summary>
		public DateTime BuildDate
		{
			get
			{
				return SettingsDynamic["BuildDate"].ToDateTime();
			}
			internal set
			{
				SettingsDynamic["BuildDate"] = value;
			}
		}

		public DateTime PublishDate
		{
			get
			{
				return SettingsDynamic["PublishDate"].ToDateTime();
			}
			set
			{
				SettingsDynamic["PublishDate"] = value;
			}
		}

		/// <summary>
		/// DateTime.MinValue marks a project as never published, and MarkAsNeverPublished writes
		/// exactly that value.
		/// </summary>
		public bool WasEverPublished
		{
			get
			{
				return (PublishDate > DateTime.MinValue);
			}
		}

		/// <summary>
		/// Readable only inside this class, where BuildStateModified compares it.
		/// </summary>
		public DateTime ModifyDate
		{
			private get 
			{ 
				return SettingsDynamic["ModifyDate"].ToDateTime(); 
			}
			set 
			{ 
				SettingsDynamic["ModifyDate"] = value; 
			}
		}

		/// <summary>
		/// Modified means the last modification is later than the last build. Setting true stamps
		/// ModifyDate with the current time, and setting false stamps BuildDate. Example: modified
		/// at 10:00 and built at 09:00 reads true. Setting false at 11:00 makes BuildDate 11:00, so
		/// it reads false until the next modification.
		/// </summary>
		public bool BuildStateModified
		{
			get
			{
				return (ModifyDate > BuildDate);
			}
			set
			{
				if (value)
					ModifyDate = DateTime.Now;
				else
					BuildDate = DateTime.Now;
			}
		}

		/// <summary>
		/// Write-only. Pushes the value to every project folder, including inactive and invisible
		/// ones. A null folder collection leaves nothing to update.
		/// </summary>
		public bool AllProjectFolderBuildStatesModified
		{
			set
			{
				WebProjectFolderCollection projectFolders = this.PageManager.GetAllProjectFolders(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
				if (projectFolders != null)
				{
					foreach (WebProjectFolder projectFolder in projectFolders)
						projectFolder.BuildStateModified = value;
				}
			}
		}

		#endregion // WebState

		#region Events

		/// <summary>
		/// Set in the constructor and replaced only in clones, where it points at the source's
		/// events object.
		/// </summary>
		public WebProjectEvents Events { get; private set; }

		/// <summary>
		/// Reads a semicolon list from a global attribute and falls back to a single default entry
		/// when the value is empty or missing. Only the whole string is trimmed and empty entries
		/// are dropped, so ' a;;b ' yields 'a' and 'b', while 'a; b' yields 'a' and ' b'.
		/// </summary>
		public string[] AdditionalFileSubStringsToTreatAsSystemOrHidden
		{
			get
			{
				string temp = this.AttributeManager.LookupGlobalAttributeValue("additional_file_substrings_to_treat_as_system_or_hidden");
				if (string.IsNullOrEmpty(temp))
					return new string[] { "thumbs.db" };
				else
					return temp.Trim().Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
			}
		}

		/// <summary>
		/// Parses the list the same way as the file list, but an empty attribute gives an empty
		/// array instead of a default.
		/// </summary>
		public string[] AdditionalFolderSubStringsToTreatAsSystemOrHidden
		{
			get
			{
				string temp = this.AttributeManager.LookupGlobalAttributeValue("additional_folder_substrings_to_treat_as_system_or_hidden");
				if (string.IsNullOrEmpty(temp))
					return new string[] {};
				else
					return temp.Trim().Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
			}
		}

		internal bool IsQuickLoad
		{
			get
			{
				return this._isQuickLoad;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return this._isReadOnly;
			}
		}

		/// <summary>
		/// True when the host's widgets folder path begins with this project's base folder path. A
		/// quick load, missing general settings or base folder, or a missing host always gives
		/// false.
		/// </summary>
		public bool IsWidgetWebProject
		{
			get
			{
				if (this.IsQuickLoad || this.SettingsGeneral == null || this.SettingsGeneral.BaseFolder == null || this._host == null)
					return false;

				string widgetsFolderPath = this._host.WidgetsFolder.FullName;
				string baseFolderPath = this.SettingsGeneral.BaseFolder.FullName;

				// Trailing slashes are removed and both paths are lowercased before the
				// comparison, so 'X:\Data\Widgets\' and 'x:\data\widgets' count as the same path.
				widgetsFolderPath = widgetsFolderPath.TrimEnd(new char[] { '\\', '/' }).ToLowerInvariant();
				baseFolderPath = baseFolderPath.TrimEnd(new char[] { '\\', '/' }).ToLowerInvariant();

				return widgetsFolderPath.StartsWith(baseFolderPath);
			}
		}

		/// <summary>
		/// The folder of the project's configuration file, cached on first read until
		/// clearInMemoryCache. While no database information exists the result is null, which
		/// leaves the cache empty, so it is computed again later.
		/// </summary>
		public ZlpDirectoryInfo ProjectFolderPath
		{
			get
			{
				return this._cacheForProjectFolderPath ?? (this._cacheForProjectFolderPath = (this._databaseInformation == null) ? null : new ZlpDirectoryInfo(ZlpPathHelper.GetDirectoryPathNameFromFilePath(this._databaseInformation.SafeConfigFilePath)));
			}
		}

		/// <summary>
		/// True only when database information exists, its configuration file exists and doLoad has
		/// finished. The result is cached, and clearInMemoryCache resets it, as OnLoaded and Clear
		/// do. A file removed later therefore goes unnoticed until the next reset.
		/// </summary>
		public bool IsLoaded
		{
			get
			{
				if (!this._cacheForIsLoaded.HasValue)
					this._cacheForIsLoaded = (this._databaseInformation != null && this._databaseInformation.ConfigurationFileExists && this._isReallyLoaded);

				return this._cacheForIsLoaded.Value;
			}
		}

		public bool IsEmpty
		{
			get
			{
				return !this.IsLoaded;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance of web project has a valid data querier, which is usable for skinning, page rendering, etc.
		/// If not, then one must wait or sync with publishing and hosting threads for synching data.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance has data querier; otherwise, <c>false</c>.
		/// </value>
		public bool HasDataQuerier
		{
			get
			{
				// Quick-loaded and fully loaded projects report true even when the database
				// information has no querier.
				return ((this._databaseInformation != null && this._databaseInformation.DataQuerier != null) || this.IsQuickLoad || this.IsLoaded);
			}
		}

		/// <summary>
		/// Gets the regular data querier, which is usefull for skinning, page rendering.
		/// </summary>
		/// <value>The data querier.</value>
		public IAdoNetQuerier DataQuerier
		{
			// Throws with diagnostic values attached to Exception.Data rather than returning null.
			get 
			{
				if (!this.HasDataQuerier)
				{
					DataQuerierNotAvailableException exception = new DataQuerierNotAvailableException(Resources.WebProject_DataQuerierNotAvailable);
					exception.Data["Detailed message"] = "Projekt hat keinen DataQuerier (d.h die Data-Querier-Instanz ist NULL).";
					exception.Data["Project folder path"] = this.ProjectFolderPath;
					exception.Data["Is empty"] = this.IsEmpty;
					exception.Data["Is loaded"] = this.IsLoaded;
					exception.Data["Is widget project"] = this.IsWidgetWebProject;
					exception.Data["Is quick load"] = this.IsQuickLoad;
					exception.Data["Is read only"] = this.IsReadOnly;
					throw exception;
				}

				return this._databaseInformation.DataQuerier; 
			}
		}

		/// <summary>
		/// For a writable, fully loaded widget project this resolves the main project. The static
		/// TemporaryNonWidgetsWebProject is used when it is set, otherwise the host's current
		/// project. Every other project returns itself.
		/// </summary>
		public WebProject NonWidgetsWebProject
		{
			get
			{
				if (this.IsReadOnly == false && IsQuickLoad == false && this.IsWidgetWebProject == true)
				{
					WebProject temp = WebProject.TemporaryNonWidgetsWebProject;
					if (temp == null)
						return _host.WebProject;
					else
						return temp;
				}
				else
					return this;
			}
		}

		/// <summary>
		/// Process-wide override shared by all instances. Null means NonWidgetsWebProject falls
		/// back to the host's project.
		/// </summary>
		public static WebProject TemporaryNonWidgetsWebProject { get; set; }

		/// <summary>
		/// A quick load gives null, and a widget project returns itself. Otherwise the companion is
		/// created once through the host as a writable project and fully loaded. That registers it
		/// with the app cache manager and runs its own OnLoaded.
		/// </summary>
		public WebProject WidgetsWebProject
		{
			get
			{
				if (IsQuickLoad)
					return null;
				else
					if (this.IsWidgetWebProject)
						return this;
					else
					{
						if (this._widgetsWebProject == null)
						{
							ZlpDirectoryInfo widgetsFolder = this._host.WidgetsFolder;
							// A missing widgets folder, or one without a valid project, throws
							// instead of returning null.
							if (widgetsFolder == null || !widgetsFolder.Exists)
								throw new Exception(string.Format(Resources.WebProject_WidgetsWebProject_FolderNotFound, (widgetsFolder == null) ? string.Empty : widgetsFolder.FullName));

							if (!new WebProjectHelper().IsValidWebPath(this._host, new ZlpFileOrDirectoryInfo(widgetsFolder)))
								throw new Exception(string.Format(Resources.WebProject_WidgetsWebProject_ProjectNotFound, widgetsFolder.FullName));

							this._widgetsWebProject = this._host.ManufactureNewWebProject(false);
							this._widgetsWebProject.Load(new ZlpFileOrDirectoryInfo(widgetsFolder));
						}

						return this._widgetsWebProject;
					} // if not widgets project
			} 
		} 

		#endregion // Events

		#region Managers

		/// <summary>
		/// Builds a new statistics object on every read, and returns null for quick loads.
		/// </summary>
		public WebProjectStatistics Statistics
		{
			get
			{
				if (this.IsQuickLoad)
					return null;
				else
				{
					WebProjectStatistics statistics = new WebProjectStatistics(this);
					return statistics;
				}
			}
		}

		#region Manager access

		/// <summary>
		/// Each manager property below creates its manager on first access and keeps it until Clear
		/// sets the field to null. After Clear, the next access builds a new manager against the
		/// current state.
		/// </summary>
		public TemplateProjectsManager TemplateProjectsManager
		{
			get { return this._templateProjectsManager ?? (this._templateProjectsManager = new TemplateProjectsManager(this._host)); }
		}

		public KeepAliveManager KeepAliveManager
		{
			get { return this._keepAliveManager ?? (this._keepAliveManager = new KeepAliveManager(this._host, this)); }
		}

		public CloudManager CloudManager
		{
			get { return this._cloudManager ?? (this._cloudManager = new CloudManager(this)); }
		}

		public WebLockManager LockManager
		{
			get { return this._lockManager ?? (this._lockManager = new WebLockManager(this._host, this)); }
		}

		public WebAccessControlCentral AccessControlCentral
		{
			get { return this._accessControlCentral ?? (this._accessControlCentral = new WebAccessControlCentral(this._host, this)); }
		}

		public WebPageItemManager PageItemManager
		{
			// DebuggerHidden keeps the debugger from stepping into these lazy getters.
			[System.Diagnostics.DebuggerHidden]
			get { return this._pageItemManager ?? (this._pageItemManager = new WebPageItemManager(this)); }
		}

		public WebParagraphManager ParagraphManager
		{
			[System.Diagnostics.DebuggerHidden]
			get { return this._paragraphManager ?? (this._paragraphManager = new WebParagraphManager(this)); }
		}

		public WebAttributeManager AttributeManager
		{
			[System.Diagnostics.DebuggerHidden]
			get { return this._attributeManager ?? (this._attributeManager = new WebAttributeManager(this._host, this)); }
		}

		public WebPageManager PageManager
		{
			[System.Diagnostics.DebuggerHidden]
			get { return this._pageManager ?? (this._pageManager = new WebPageManager(this._host, this)); }
		}

		public WebPermissionManager PermissionManager
		{
			[System.Diagnostics.DebuggerHidden]
			get { return this._permissionManager ?? (this._permissionManager = new WebPermissionManager(this._host, this)); }
		}

		public RssManager RssManager
		{
			[System.Diagnostics.DebuggerHidden]
			get { return this._rssManager ?? (this._rssManager = new RssManager(this)); }
		}

		public WebAssetManager AssetManager
		{
			[System.Diagnostics.DebuggerHidden]
			get { return this._assetManager ?? (this._assetManager = new WebAssetManager(this)); }
		}

		public WebDependencyManager DependencyManager
		{
			[System.Diagnostics.DebuggerHidden]
			get { return this._dependencyManager ?? (this._dependencyManager = new WebDependencyManager(this._host.ThreadPoolManager, this)); }
		}

		public InheritancePropagationManager InheritancePropagationManager
		{
			[System.Diagnostics.DebuggerHidden]
			get { return this._inheritancePropagationManager ?? (this._inheritancePropagationManager = new InheritancePropagationManager(this._host.ThreadPoolManager, this)); }
		}

		public WebStyleManager StyleManager
		{
			[System.Diagnostics.DebuggerHidden]
			get { return this._styleManager ?? (this._styleManager = new WebStyleManager(this._host, this)); }
		}

		public WebUserManager UserManager
		{
			[System.Diagnostics.DebuggerHidden]
			get { return this._userManager ?? (this._userManager = new WebUserManager(this._host, this)); }
		}

		public WebImageAssetContentCopyOptimizingCacheController ImageAssetContentCopyOptimizingCacheController
		{
			[System.Diagnostics.DebuggerHidden]
			get { return this._imageAssetContentCopyOptimizingCacheController ?? (this._imageAssetContentCopyOptimizingCacheController = new WebImageAssetContentCopyOptimizingCacheController(this._host, this)); }
		}

		/// <summary>
		/// Unlike the managers, this is never created here. It stays null until doLoad or
		/// DeepCloneReadOnly sets it.
		/// </summary>
		public ProjectDatabaseInformationBase DatabaseInformation
		{
			[System.Diagnostics.DebuggerHidden]
			get { return this._databaseInformation; }
		}

		public PageItemSelectionCacheManager PageItemSelectionCacheManager
		{
			// Clear does not reset this field, so the same instance survives reloads. ClearCache
			// empties its contents instead.
			get { return this._pageItemSelectionCacheManager ?? (this._pageItemSelectionCacheManager = new PageItemSelectionCacheManager(this._host.ThreadPoolManager, this._host.LicenseManager, this)); }
		}

		public WebProjectSettingsDynamic SettingsDynamic
		{
			// Holds the global dynamic values such as BuildDate, PublishDate and ModifyDate, which
			// ClearCache persists.
			get { return this._settingsGlobal ?? (this._settingsGlobal = new WebProjectSettingsDynamic(this, WebProjectSettingsDynamic.SettingsModes.Global, true)); }
		}

		/// <remarks>
		/// Important notice: Even dynamic user settings are marked as read only projects when the project is read only.
		/// Read more about the underlying database design in ProjectDatabaseDataAccess section new in NorvoFen 8.5.
		/// </remarks>
		public WebProjectSettingsDynamic SettingsDynamicUser
		{
			get { return this._settingsUser ?? (this._settingsUser = new WebProjectSettingsDynamic(this, WebProjectSettingsDynamic.SettingsModes.User, true)); }
		}

		/// <remarks>
		/// Important notice: Even dynamic user machine settings are marked as read only projects when the project is read only.
		/// Read more about the underlying database design in ProjectDatabaseDataAccess section new in NorvoFen 8.5.
		/// </remarks>
		private WebProjectSettingsDynamic SettingsDynamicUserMachine
		{
			// Used only by ClearCache and doLoad.
			get { return this._settingsMachine ?? (this._settingsMachine = new WebProjectSettingsDynamic(this, WebProjectSettingsDynamic.SettingsModes.Machine, true)); }
		}

		/// <summary>
		/// Created lazily with the same handler wiring as doLoad. A general settings object created
		/// outside a load therefore still keeps the other settings objects in step on full loads.
		/// </summary>
		public WebProjectSettingsGeneral SettingsGeneral
		{
			get 
			{
				if (this._settingsGeneral == null)
				{
					this._settingsGeneral = new WebProjectSettingsGeneral(this._host, this);
					if (!IsQuickLoad)
					{
						this._settingsGeneral.ItemStored.Add(settingsGeneral_ItemStored);
						this._settingsGeneral.ItemLoaded.Add(settingsGeneral_ItemLoaded);
					}
				}

				return this._settingsGeneral; 
			}
		}

		/// <summary>
		/// Chooses the configuration file in three steps. It takes the current file name when that
		/// file exists, else the legacy name when only the legacy file exists, else the current
		/// name for a file not yet written. The result is null while the project folder is unknown
		/// or missing. Once created, the object is kept for later reads.
		/// </summary>
		internal WebProjectSettingsConfigurationFile SettingsConfigFile
		{
			get
			{
				if (this._configSettings == null && this.ProjectFolderPath != null && this.ProjectFolderPath.Exists)
				{
					string configFilePath = ZlpPathHelper.Combine(this.ProjectFolderPath.FullName, WebProjectSettingsConfigurationFile.GetFixConfigurationFileName(this._host, this.ProjectFolderPath));
					if (!ZlpIOHelper.FileExists(configFilePath))
					{
						string legacyConfigFilePath = ZlpPathHelper.Combine(this.ProjectFolderPath.FullName, WebProjectSettingsConfigurationFile.GetLegacyV10FixConfigurationFileName(this._host, this.ProjectFolderPath));
						if (ZlpIOHelper.FileExists(legacyConfigFilePath))
							configFilePath = legacyConfigFilePath;
					}

					this._configSettings = new WebProjectSettingsConfigurationFile(this, configFilePath);
				}

				return this._configSettings;
			}
		}

		/// <summary>
		/// This and the following settings objects are loaded right after creation and then kept in
		/// step by the general settings handlers.
		/// </summary>
		public WebProjectSettingsLayout SettingsLayout
		{
			get
			{
				if (this._settingsLayout == null)
				{
					this._settingsLayout = new WebProjectSettingsLayout(this._host, this);
					this._settingsLayout.Load();
				}

				return this._settingsLayout;
			}
		}

		public WebProjectSettingsImages SettingsImages
		{
			get
			{
				if (this._settingsImages == null)
				{
					this._settingsImages = new WebProjectSettingsImages(this._host, this);
					this._settingsImages.Load();
				}

				return this._settingsImages;
			}
		}

		public WebProjectSettingsPublishing SettingsPublishing
		{
			get
			{
				if (this._settingsPublishing == null)
				{
					this._settingsPublishing = new WebProjectSettingsPublishing(this._host, this);
					this._settingsPublishing.Load();
				}

				return this._settingsPublishing;
			}
		}

		public WebProjectSettingsOutput SettingsOutput
		{
			get
			{
				if (this._settingsOutput == null)
				{
					this._settingsOutput = new WebProjectSettingsOutput(this);
					this._settingsOutput.Load();
				}

				return this._settingsOutput;
			}
		}

		public WebProjectSettingsTemplateLink SettingsTemplateLink
		{
			get
			{
				if (this._settingsTemplateLink == null)
				{
					this._settingsTemplateLink = new WebProjectSettingsTemplateLink(this);
					this._settingsTemplateLink.Load();
				}

				return this._settingsTemplateLink;
			}
		}

		#endregion // Manager access

		/// <summary>
		/// Expands $(...) macros in a fixed order: application macros, then project macros, then
		/// the current time, then the log library's file path macros. Null or empty text, a quick
		/// load, and text without '$(' all return the input unchanged. Unknown macros stay in the
		/// text.
		/// </summary>
		public string CompletePaths(string text)
		{
			if (String.IsNullOrEmpty(text) || this.IsQuickLoad)
				return text;

			if (text.Contains("$("))
			{
				text = expandApplicationMacros(text);
				text = expandWebProjectMacros(text);

				// Hier erst Checken ob Now vorhanden ist, das macht viele Berechnungen
				// unnoetig!
				if (text.Contains("$(Now"))
				{
					// The three time macros share one DateTime reading, so their date and time
					// parts always agree. The time parts use underscores instead of colons, so the
					// results can be used in file names.
					DateTime now = DateTime.Now;
					string tempNow = now.ToString("yyyy-MM-dd HH_mm_ss");
					string tempNowDate = now.ToString("yyyy-MM-dd");
					string tempNowTime = now.ToString("HH_mm_ss");
					// $(Now) is replaced first. It does not match inside $(NowDate) or $(NowTime),
					// because those continue with a letter instead of ')'.
					text = text.Replace("$(Now)", tempNow);
					text = text.Replace("$(NowDate)", tempNowDate);
					text = text.Replace("$(NowTime)", tempNowTime);
				}

				text = LogCentral.ExpandFilePathMacros(text);

				return text;
			}
			else
				return text;
		}

		/// <summary>
		/// Builds the application macro table on first use and reuses it until clearInMemoryCache.
		/// Building it reads the file system, the environment and the host.
		/// </summary>
		private string expandApplicationMacros(string text)
		{
			if (!IsQuickLoad && text.Contains("$("))
			{
				// VERY TIME COSTLY FUNCTION, USE CACHING WHENEVER POSSIBLE!!!
				if (_cacheForApplicationMacros == null)
				{
					_cacheForApplicationMacros = new Dictionary<string, string>();
					_cacheForApplicationMacros["$(AppName)"] = RuntimeBaseConfiguration.ApplicationTitle;

					DateTime temporaryBuildDateTime;
					Version temporaryVersion;
					// Without an entry assembly path, the build time falls back to now and the
					// version to new Version(), whose Build is -1. $(AppBuildNumber) then becomes
					// -1 and $(AppVersion) becomes 0.0.
					if (NorvoFen.LegacyRuntimeBase.AppHost.RuntimeBaseHost.EntryAssemblyLocation == null)
					{
						temporaryBuildDateTime = DateTime.Now;
						temporaryVersion = new Version();
					}
					else
					{
						ZlpFileInfo fileInfo = new ZlpFileInfo(RuntimeBaseHost.EntryAssemblyLocation);
						temporaryBuildDateTime = fileInfo.LastWriteTime;
						temporaryVersion = NorvoFen.LegacyRuntimeBase.AppHost.RuntimeBaseHost.EntryAssemblyVersion;
					}

					_cacheForApplicationMacros["$(AppVersion)"] = String.Format("{0}.{1}", temporaryVersion.Major, temporaryVersion.Minor);
					_cacheForApplicationMacros["$(AppBuildDateTime)"] = temporaryBuildDateTime.ToString(CultureInfo.InvariantCulture);
					_cacheForApplicationMacros["$(AppBuildDate)"] = temporaryBuildDateTime.ToShortDateString();
					_cacheForApplicationMacros["$(AppBuildTime)"] = temporaryBuildDateTime.ToShortTimeString();
					_cacheForApplicationMacros["$(AppBuildNumber)"] = temporaryVersion.Build.ToString(CultureInfo.InvariantCulture);
					_cacheForApplicationMacros["$(AppBuildFlavour)"] = this._host.ApplicationBuildFlavour;

					_cacheForApplicationMacros["$(WindowsMachineName)"] = Environment.MachineName;
					_cacheForApplicationMacros["$(WindowsUserName)"] = Environment.UserName;
					_cacheForApplicationMacros["$(WindowsUserDomainName)"] = Environment.UserDomainName;

					_cacheForApplicationMacros["$(ZPRootFolder)"] = this._host.RootInstallationFolder.FullName;
					_cacheForApplicationMacros["$(ZPPlugInsFolder)"] = (this._host.ApplicationPlugInsFolder == null) ? string.Empty : this._host.ApplicationPlugInsFolder.FullName;
					_cacheForApplicationMacros["$(ZPBackupFolder)"] = this._host.BackupFolder.FullName;
					_cacheForApplicationMacros["$(ZPApplicationsFolder)"] = this._host.ApplicationsFolder.FullName;
					_cacheForApplicationMacros["$(ZPApplicationResourcesFolder)"] = this._host.ApplicationResourcesFolder.FullName;
					_cacheForApplicationMacros["$(ZPProjectsFolder)"] = this._host.ProjectsFolder.FullName;
					_cacheForApplicationMacros["$(ZPDocumentationFolder)"] = this._host.DocumentationFolder.FullName;
					_cacheForApplicationMacros["$(ZPStationaryFolder)"] = this._host.StationaryFolder.FullName;
					_cacheForApplicationMacros["$(ZPLayoutsFolder)"] = this._host.GlobalLayoutsFolder.FullName;

					// These values come from SettingsGeneral, so changes there appear only after
					// the table is rebuilt.
					_cacheForApplicationMacros["$(NorvoFenOnlineModulesUserName)"] = this.SettingsGeneral.NorvoFenOnlineModulesUserName;
					_cacheForApplicationMacros["$(NorvoFenOnlineModulesLoggedInUserToken)"] = this.SettingsGeneral.NorvoFenOnlineModulesLoggedInUserToken;

					// Each module folder macro exists only when the matching assembly location is
					// known. Otherwise the macro stays unexpanded.
					if (RuntimeBaseHost.CallingAssemblyLocation != null)
						_cacheForApplicationMacros["$(CallingModuleFolder)"] = ZlpPathHelper.SplitPath(RuntimeBaseHost.CallingAssemblyLocation).DriveOrShareAndDirectory;
					if (RuntimeBaseHost.EntryAssemblyLocation != null)
						_cacheForApplicationMacros["$(EntryModuleFolder)"] = ZlpPathHelper.SplitPath(RuntimeBaseHost.EntryAssemblyLocation).DriveOrShareAndDirectory;
					if (RuntimeBaseHost.ExecutingAssemblyLocation != null)
						_cacheForApplicationMacros["$(ExecutingModuleFolder)"] = ZlpPathHelper.SplitPath(RuntimeBaseHost.ExecutingAssemblyLocation).DriveOrShareAndDirectory;

					safeTryGetEnvironmentPath(this._cacheForApplicationMacros, "$(AppDataFolder)", Environment.SpecialFolder.ApplicationData);
					safeTryGetEnvironmentPath(this._cacheForApplicationMacros, "$(CommonAppDataFolder)", Environment.SpecialFolder.CommonApplicationData);
					safeTryGetEnvironmentPath(this._cacheForApplicationMacros, "$(CookiesFolder)", Environment.SpecialFolder.Cookies);
					safeTryGetEnvironmentPath(this._cacheForApplicationMacros, "$(HistoryFolder)", Environment.SpecialFolder.History);
					safeTryGetEnvironmentPath(this._cacheForApplicationMacros, "$(InternetCacheFolder)", Environment.SpecialFolder.InternetCache);
					safeTryGetEnvironmentPath(this._cacheForApplicationMacros, "$(LocalAppDataFolder)", Environment.SpecialFolder.LocalApplicationData);
					safeTryGetEnvironmentPath(this._cacheForApplicationMacros, "$(MyPicturesFolder)", Environment.SpecialFolder.MyPictures);
					safeTryGetEnvironmentPath(this._cacheForApplicationMacros, "$(PersonalFolder)", Environment.SpecialFolder.Personal);
					safeTryGetEnvironmentPath(this._cacheForApplicationMacros, "$(ProgramFilesFolder)", Environment.SpecialFolder.ProgramFiles);
					safeTryGetEnvironmentPath(this._cacheForApplicationMacros, "$(ProgramFilesCommonFolder)", Environment.SpecialFolder.CommonProgramFiles);
					safeTryGetEnvironmentPath(this._cacheForApplicationMacros, "$(SystemFolder)", Environment.SpecialFolder.System);

					_cacheForApplicationMacros["$(VersionNo)"] = _host.ApplicationBuildVersion.ToString();
					_cacheForApplicationMacros["$(VersionDate)"] = _host.ApplicationBuildDate.ToString(CultureInfo.InvariantCulture);
					_cacheForApplicationMacros["$(BuildFlavor)"] = _host.ApplicationBuildFlavour;
					_cacheForApplicationMacros["$(VersionName)"] = _host.LicenseManager.CurrentVersion.Name;
					_cacheForApplicationMacros["$(UsedUILanguage2)"] = _host.UsedUILanguage2;
					_cacheForApplicationMacros["$(OS)"] = Environment.OSVersion.VersionString;
					_cacheForApplicationMacros["$(NetVersion)"] = Environment.Version.ToString();
					_cacheForApplicationMacros["$(CurrentCulture)"] = CultureInfo.CurrentCulture.Name;
					_cacheForApplicationMacros["$(CurrentUICulture)"] = CultureInfo.CurrentUICulture.Name;
				}

				foreach (string macroName in _cacheForApplicationMacros.Keys)
				{
					// Stops as soon as no '$(' remains, saving the scans for the rest of the
					// table.
					if (!text.Contains("$("))
						break;

					if (text.Contains(macroName))
						text = text.Replace(macroName, _cacheForApplicationMacros[macroName]);
				}
			}// if

			return text;
		}

		/// <summary>
		/// Safeties the try get environment path.
		/// </summary>
		/// <param name="dic">The dic.</param>
		/// <param name="name">The name.</param>
		/// <param name="specialFolder">The special folder.</param>
		/// <remarks>This call is time consuming. Cache results whereever possible.</remarks>
		private static void safeTryGetEnvironmentPath(IDictionary<string, string> dic, string name, Environment.SpecialFolder specialFolder)
		{
			try
			{
				// Environment.GetFolderPath throws ArgumentException for a folder value it does
				// not accept. That case is logged, and the macro maps to an empty string so one
				// folder cannot stop the table from being built.
				dic[name] = Environment.GetFolderPath(specialFolder);
			}
			catch (ArgumentException ae)
			{
				LogCentral.Current.LogWarn("Ignoring error when trying to get special folder path for '" + specialFolder + "'.", ae);
				dic[name] = string.Empty;
			}
		}

		private string expandWebProjectMacros(string text)
		{
			if (!IsQuickLoad && text.Contains("$("))
			{
				// Built once per cache reset. Building it reads the widgets project, which can
				// load that project or throw when the widgets folder is missing. It also reads the
				// output settings, which are loaded on first use.
				if (_cacheForWebProjectMacros == null)
				{
					_cacheForWebProjectMacros = new Dictionary<string, string>();
					_cacheForWebProjectMacros["$(WebTitle)"] = this.SettingsGeneral.Title;
					_cacheForWebProjectMacros["$(WebBaseFolder)"] = this.SettingsGeneral.WebFolder.FullName;
					_cacheForWebProjectMacros["$(WebProjectFolder)"] = this.SettingsGeneral.BaseFolder.FullName;

					// Appending string.Empty turns a null connection string into an empty one, so
					// the macro still expands.
					_cacheForWebProjectMacros["$(WebProjectConnectionString)"] = this._databaseInformation.ConnectionString + string.Empty;
					_cacheForWebProjectMacros["$(WebProjectWidgetsConnectionString)"] = this.WidgetsWebProject.DatabaseInformation.ConnectionString + string.Empty;
					// Added only when a primary template link resolves to a project. Otherwise
					// this macro stays unexpanded.
					if (this.SettingsTemplateLink.PrimaryTemplateLink != null && this.SettingsTemplateLink.PrimaryTemplateLink.GetTemplateProject() != null)
						_cacheForWebProjectMacros["$(PrimaryTemplateProjectConnectionString)"] = this.SettingsTemplateLink.PrimaryTemplateLink.GetTemplateProject().XmlFilePath;

					WebUser currentUser = this.SettingsGeneral.CurrentUser;
					// Without a current user, the four user macros map to empty strings instead of
					// staying in the text.
					if (currentUser == null)
					{
						_cacheForWebProjectMacros["$(WebCurrentUserSamName)"] = string.Empty;
						_cacheForWebProjectMacros["$(WebCurrentUserDomainName)"] = string.Empty;
						_cacheForWebProjectMacros["$(WebCurrentUserEMail)"] = string.Empty;
						_cacheForWebProjectMacros["$(WebCurrentUserName)"] = string.Empty;
					}
					else
					{
						_cacheForWebProjectMacros["$(WebCurrentUserSamName)"] = currentUser.SamName;
						_cacheForWebProjectMacros["$(WebCurrentUserDomainName)"] = currentUser.DomainName;
						_cacheForWebProjectMacros["$(WebCurrentUserEMail)"] = currentUser.EMail;
						_cacheForWebProjectMacros["$(WebCurrentUserName)"] = currentUser.NameIntelli;
					} // if - else

					_cacheForWebProjectMacros["$(WebOutputBaseFolder)"] = this.SettingsOutput.GetOutputBaseFolder().FullName;
					_cacheForWebProjectMacros["$(WebPreviewBaseFolder)"] = this.SettingsOutput.GetPreviewBaseFolder().FullName;

					// The virtual form uses forward slashes and is URL-encoded in the system
					// default encoding. The encoding keeps slashes and the characters named by
					// KeepSlashsAndDoublePoints as they are.
					string tempWebBaseFolderVirtual = ZlpPathHelper.ConvertBackSlashsToForwardSlashs(this.SettingsOutput.GetOutputBaseFolder().FullName);
					tempWebBaseFolderVirtual = ProducerPathHelper.UrlEncode(tempWebBaseFolderVirtual, PathHelper.UrlEncoding.KeepSlashsAndDoublePoints, Encoding.Default);
					_cacheForWebProjectMacros["$(WebOutputBaseFolderVirtual)"] = tempWebBaseFolderVirtual;

					string tempWebBaseFolderPreViewVirtual = ZlpPathHelper.ConvertBackSlashsToForwardSlashs(this.SettingsOutput.GetPreviewBaseFolder().FullName);
					tempWebBaseFolderPreViewVirtual = ProducerPathHelper.UrlEncode(tempWebBaseFolderPreViewVirtual, PathHelper.UrlEncoding.KeepSlashsAndDoublePoints, Encoding.Default);
					_cacheForWebProjectMacros["$(WebPreviewBaseFolderVirtual)"] = tempWebBaseFolderPreViewVirtual;

					_cacheForWebProjectMacros["$(PreviewWebServerUrl)"] = this._host.PreviewWebServerBaseUrl;
					_cacheForWebProjectMacros["$(PreviewWebServerGetFileUrl)"] = this._host.PreviewWebServerGetFileUrl;
					_cacheForWebProjectMacros["$(OutputWebServerUrl)"] = this._host.OutputPreviewWebServerBaseUrl;
				}

				foreach (string macroName in _cacheForWebProjectMacros.Keys)
				{
					if (!text.Contains("$("))
						break;

					if (text.Contains(macroName))
						text = text.Replace(macroName, _cacheForWebProjectMacros[macroName]);
				}
			}// if

			return text;
		}

		public string CompletePaths(string text, WebPage page, StoreInformation storeInformation)
		{
			// Adds page-specific macros on top of the general ones and then passes the text
			// through the general CompletePaths. Outside a quick load the text must not be null,
			// since Contains is called on it.
			if (IsQuickLoad)
				return text;
			else
			{
				string pageRelativeOutputPath = string.Empty;
				string pageRelativeOutputPreViewPath = string.Empty;

				// Each page path is computed only when the text asks for its plain or virtual
				// form. The output path uses a clone of the store information with the output
				// flavor, and the preview path one with the preview flavor.
				if (text.Contains("$(PageRelativeOutputPath)") || text.Contains("$(PageRelativeOutputPathVirtual)"))
					pageRelativeOutputPath = this.PageManager.GetRelativePageOutputFilePath(page, this.SettingsTemplateLink.PrimaryTemplateProject, storeInformation.Clone(OutputFlavor.OutputFlavor)).FullName;
				if (text.Contains("$(PageRelativePreviewPath)") || text.Contains("$(PageRelativePreviewPathVirtual)"))
					pageRelativeOutputPreViewPath = this.PageManager.GetRelativePageOutputFilePath(page, this.SettingsTemplateLink.PrimaryTemplateProject, storeInformation.Clone(OutputFlavor.PreviewFlavor)).FullName;

				// Reale Placeholder ersetzen

				if (text.Contains("$(PageRelativeOutputPath)"))
					text = text.Replace("$(PageRelativeOutputPath)", pageRelativeOutputPath);

				// The plain placeholders are replaced before the virtual ones.
				// $(PageRelativeOutputPath) does not match inside its Virtual variant, because the
				// next character differs.
				if (text.Contains("$(PageRelativePreviewPath)"))
					text = text.Replace("$(PageRelativePreviewPath)", pageRelativeOutputPreViewPath);

				if (text.Contains("$(PageRelativeOutputPathVirtual)"))
				{
					// The virtual form reuses the path computed above, converted to forward
					// slashes and URL-encoded.
					pageRelativeOutputPath = ZlpPathHelper.ConvertBackSlashsToForwardSlashs(pageRelativeOutputPath);
					pageRelativeOutputPath = ProducerPathHelper.UrlEncode(pageRelativeOutputPath, PathHelper.UrlEncoding.KeepSlashsAndDoublePoints, Encoding.Default);
					text = text.Replace("$(PageRelativeOutputPathVirtual)", pageRelativeOutputPath);
				}

				if (text.Contains("$(PageRelativePreviewPathVirtual)"))
				{
					pageRelativeOutputPreViewPath = ZlpPathHelper.ConvertBackSlashsToForwardSlashs(pageRelativeOutputPreViewPath);
					pageRelativeOutputPreViewPath = ProducerPathHelper.UrlEncode(pageRelativeOutputPreViewPath, PathHelper.UrlEncoding.KeepSlashsAndDoublePoints, Encoding.Default);
					text = text.Replace("$(PageRelativePreviewPathVirtual)", pageRelativeOutputPreViewPath);
				}

				return this.CompletePaths(text);
			}
		}

		public void SetAllPagesBuilt()
		{
			// Writes 0 to both the output and preview build state of every page row in one
			// statement. Read-only and quick-loaded projects are left untouched.
			if (!this.IsReadOnly && !this.IsQuickLoad)
			{
				string sqlCommand = string.Format(@"UPDATE [Page] 
					SET [Page].[BuildState]={0}, [Page].[PreviewBuildState]={0}", 0);

				DataQuerier.ExecuteNonQuery(sqlCommand, new DataCacheInformation("Page"));
			}
		}

		public WebProject GetNextWebProjectInBubbleChain()
		{
			// The chain has two links. A main project leads to its widgets project, while a widget
			// project or a quick-loaded one ends the chain with null. An empty main project
			// throws, as does a missing widgets project.
			if (IsQuickLoad)
				return null;

			if (this.IsWidgetWebProject)
				return null;
			else
			{
				if (this.IsEmpty)
					throw new Exception(Resources.WebProject_GetNextWebProjectInBubbleChain_Empty);

				WebProject widgetsProject = this.WidgetsWebProject;
				if (widgetsProject == null)
					throw new Exception(Resources.WebProject_GetNextWebProjectInBubbleChain_NextNull);

				return widgetsProject;
			}
		}

		public IEnumerable<MyTuple<string, string>> GetMacrosList(MacroCategory category)
		{
			// The base list is fixed. Each flag set in category appends its extra names, so
			// passing both editor command line flags lists TemporaryEditFilePath twice.
			List<string> macroNames = new List<string>()
			{
				"WebOutputBaseFolder",
				"WebOutputBaseFolderVirtual",
				"PreviewWebServerUrl",
				"PreviewWebServerGetFileUrl",
				"WebPreviewBaseFolder",
				"WebPreviewBaseFolderVirtual",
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
				"ZPThemesFolder",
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
				"UsedUILanguage2",
				"OS",
				"NetVersion",
				"CurrentCulture",
				"CurrentUICulture"
			};

			if ((category & MacroCategory.LocalePreviewCommandLine) != MacroCategory.None)
			{
				macroNames.Add("PageRelativeOutputPath");
				macroNames.Add("PageRelativeOutputPathVirtual");
			}

			if ((category & MacroCategory.ImageAssetExternEditorCommandLine) != MacroCategory.None)
			{
				macroNames.Add("AssetSourceFilePath");
			}

			if ((category & MacroCategory.HtmlTextExternEditorCommandLine) != MacroCategory.None)
			{
				macroNames.Add("TemporaryEditFilePath");
			}

			if ((category & MacroCategory.TextExternEditorCommandLine) != MacroCategory.None)
			{
				macroNames.Add("TemporaryEditFilePath");
			}

			return this.doGetMacrosList(macroNames);
		}

		public void Clear()
		{
			// Closing the guard and running ClearCache come first, while the settings objects
			// still exist, so a loaded project's dynamic settings are persisted before the fields
			// are dropped.
			if (_databaseInformation != null)
				_databaseInformation.SafeCloseConnectionStringGuard(false);

			((IActivatableCache)this).ClearCache();

			this._isReallyLoaded = false;

			// Managers
			clearInMemoryCache();
			_databaseInformation = null;
			_settingsGeneral = null;
			_settingsGlobal = null;
			_settingsLayout = null;
			_settingsImages = null;
			_settingsMachine = null;
			_settingsOutput = null;
			_settingsPublishing = null;
			_settingsTemplateLink = null;
			_settingsUser = null;
			_pageItemManager = null;
			_attributeManager = null;
			_pageManager = null;
			_permissionManager = null;
			_rssManager = null;

			_assetManager = null;
			_dependencyManager = null;
			_inheritancePropagationManager = null;
			_styleManager = null;
			_userManager = null;
			_imageAssetContentCopyOptimizingCacheController = null;

			_lockManager = null;
			_templateProjectsManager = null;
			_keepAliveManager = null;
			_cloudManager = null;

			// Events, the configuration file settings and the page item selection cache manager
			// are kept across Clear.
			_widgetsWebProject = null;
			_isQuickLoad = false;
		}

		private void clearInMemoryCache()
		{
			// Cache
			if (!IsQuickLoad && _host != null && _host.AppCacheManager != null && !IsReadOnly)
			{
				_host.AppCacheManager.ClearAll();
			}

			// Variables
			_cacheForProjectFolderPath = null;
			_cacheForApplicationMacros = null;
			_cacheForWebProjectMacros = null;
			_cacheForIsLoaded = null;
		}

		public void CloseWidgetsProject()
		{
			// A widget project closes itself. A main project closes its companion if one was
			// created and keeps the reference to the now emptied project. Both paths wait for the
			// thread pool, because waitForThreadPoolToFinish keeps its default.
			if (this.IsWidgetWebProject)
			{
				this.Close(false);
			}
			else
			{
				if (this._widgetsWebProject != null)
				{
					this._widgetsWebProject.Close(false);
				}
			}
		}

		void settingsGeneral_ItemLoaded(object sender, EventArgs e)
		{
			// Um Datenleichen aus System.Settings heraus zu fegen:
			if (this._settingsTemplateLink != null)
				this._settingsTemplateLink.Load();

			// Alle anderen vergroesserten Teil-Settings auch den Einstellungen angleichen:
			if (this._settingsLayout != null)
				this._settingsLayout.Load();
			if (this._settingsImages != null)
				this._settingsImages.Load();
			if (this._settingsPublishing != null)
				this._settingsPublishing.Load();
			if (this._settingsOutput != null)
				this._settingsOutput.Load();

			this.clearInMemoryCache();
		}

		void settingsGeneral_ItemStored(object sender, EventArgs e)
		{
			// Alle anderen geluadenen Settings auch persistieren:
			if (this._settingsTemplateLink != null)
				this._settingsTemplateLink.Store();
			if (this._settingsLayout != null)
				this._settingsLayout.Store();
			if (this._settingsImages != null)
				this._settingsImages.Store();
			if (this._settingsPublishing != null)
				this._settingsPublishing.Store();
			if (this._settingsOutput != null)
				this._settingsOutput.Store();

			this.clearInMemoryCache();
		}

		private void doCheckOpen()
		{
			// Lets subscribers check the freshly loaded project through Events. Skipped for quick
			// loads.
			if (!IsQuickLoad)
				Events.NotifyCheckOpen(this, new WebProjectCheckOpenEventArgs());
		}

		CreationDisposition setupLogFileEnvironment(ZlpFileInfo logFilePath)
		{
			// A missing file, or one larger than LogFileMaxSizeBytes, is created anew, which
			// discards the old content. Otherwise it is opened as it is. Example: with a limit of
			// 1000000 bytes, a 1200000 byte file starts over and a 900000 byte file keeps growing.
			CreationDisposition returnMode;

			// Maximum file size reached:
			if (logFilePath.Exists)
			{
				if (logFilePath.Length > this.SettingsGeneral.LogFileMaxSizeBytes)
					returnMode = CreationDisposition.CreateAlways;
				else
					returnMode = CreationDisposition.OpenExisting;
			}
			else
				returnMode = CreationDisposition.CreateAlways;

			return returnMode;
		}

		void getLogFileFullPath(out string filePath, out CreationDisposition fileMode)
		{
			// Potential Macros...
			filePath = this.CompletePaths(this.SettingsGeneral.LogFileFolder);
			fileMode = this.setupLogFileEnvironment(new ZlpFileInfo(filePath));
		}


		private IEnumerable<MyTuple<string, string>> doGetMacrosList(IEnumerable<string> names)
		{
			// Each name is wrapped as $(name) and expanded through CompletePaths. When the text
			// comes back unchanged, the macro has no value in this context and is listed with an
			// empty value. $(AppName), for example, is listed with the application title.
			List<MyTuple<string, string>> return_value = new List<MyTuple<string, string>>();
			foreach (string macroName in names)
			{
				string macro = string.Format("$({0})", macroName);
				string correctedPath = this.CompletePaths(macro);

				if (correctedPath == macro)
					return_value.Add(new MyTuple<string, string>(macroName, string.Empty));
				else // if - else
					return_value.Add(new MyTuple<string, string>(macroName, correctedPath));

			} // foreach

			return return_value.ToArray();
		}

		private void OnLoaded(EventArgs eventArgs)
		{
			// Full loads only. A main project queues cleanup of old keep-alives, locks and
			// file-change entries on the host thread pool, and Close waits for that pool.
			if (!IsQuickLoad)
			{
				if (!this.IsWidgetWebProject)
				{
					this._host.ThreadPoolManager.QueueWorkItem(param => 
					{
						this.KeepAliveManager.CleanupKeepAlive();
						this.LockManager.CleanupLocks();
						new WebFileChangeManager(this).CleanupOldEntries();
					});
				}

				// The caches are cleared before subscribers are notified, so IsLoaded is
				// recomputed now that _isReallyLoaded is true.
				this.clearInMemoryCache();
				Events.NotifyLoaded(this, eventArgs);

				// IMPORTANT: Dont invoke the fetching code on widget projects, as the hosting information is only
				// valid for the whole application, not for a particular project. Invoking the code above will
				// make hosting information values appear on widget projects.
				if (this._host != null && this.IsWidgetWebProject == false && this.IsReadOnly == false)
				{
					// Hosting information is fetched only for writable main projects. The fetch
					// runs synchronously on background threads and asynchronously otherwise.
					if (Thread.CurrentThread.IsBackground)
						new ProducerHostingServerInformationFetcher(this._host, this).FetchSynchronously();
					else
						new ProducerHostingServerInformationFetcher(this._host, this).FetchAsynchronously();
				}
			} // if quick load
		}

		private void OnClosing(EventArgs eventArgs)
		{
			if (!IsQuickLoad)
				Events.NotifyClosing(this, eventArgs);
		}

		private void OnClosed(EventArgs eventArgs)
		{
			if (!IsQuickLoad)
				Events.NotifyClosed(this, eventArgs);
		}

		#endregion // Managers

		#region Datei-Funktionen
		public void WriteTextToLogFile(string textToWrite)
		{
			// Appends one line to the project's log file, but only for fully loaded projects with
			// logging enabled.
			if (this.IsQuickLoad)
				return;

			if (!this.SettingsGeneral.WantWriteLogFile)
				return;

			CreationDisposition fileMode;
			string filePath;

			this.getLogFileFullPath(out filePath, out fileMode);

			// Create path for log, if not existing
			string temporaryMyDir = ZlpPathHelper.GetDirectoryPathNameFromFilePath(filePath);
			// The parent folder is created when it is missing, so the handle below can be opened.
			if (!string.IsNullOrEmpty(filePath) && temporaryMyDir != null && !ZlpIOHelper.DirectoryExists(temporaryMyDir))
				ZlpIOHelper.CreateDirectory(temporaryMyDir);

			if (filePath != null)
			{
				// The handle lets other processes read but not write while the line is written.
				using (System.IO.FileStream fileStreamWriting = new System.IO.FileStream(ZlpIOHelper.CreateFileHandle(filePath, fileMode, ZetaLongPaths.Native.FileAccess.GenericWrite, ZetaLongPaths.Native.FileShare.Read), System.IO.FileAccess.Write))
				{
					using (System.IO.StreamWriter writer = new System.IO.StreamWriter(fileStreamWriting, Encoding.UTF8))
					{
						// Direkt die Bytes in die Datei schreiben:
						fileStreamWriting.Seek(0, System.IO.SeekOrigin.End);
						// The stream was positioned at the end just before this, so a file opened
						// as it is keeps its content and only a recreated file starts empty.
						writer.WriteLine(textToWrite);
					} // using
				} // using
			} // if
		}
		#endregion
		public void MarkAsNeverPublished()
		{
			// After this, WasEverPublished reads false.
			this.PublishDate = DateTime.MinValue;
		}
	}
}
