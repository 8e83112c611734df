/*
 * Abstract application host that assembles the business-logic environment: folder locations
 * delegated to a FolderStorageManager, a lazily created current WebProject, plug-in and theme
 * managers, settings storages and licensing. InitializeInstance creates the global and per-user
 * XML settings storages, points PersistanceHelper at the user storage, and then initializes the
 * license manager with this host as its connector. The connector's store and restore methods route
 * each value through decideStorage into one of those storages. ExitInstance flushes both storages
 * synchronously around the base shutdown. Subclasses supply web-server URLs, the proxy, shell
 * execution and cache clearing, and react to project load and close through virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using ZetaLongPaths;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Persistance;
using NorvoFen.RuntimeBusinessLogic.Preview;
using NorvoFen.RuntimeBusinessLogic.PlugIns;
using NorvoFen.RuntimeBusinessLogic.Template.Themes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.AppHost;
using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;


namespace NorvoFen.RuntimeBusinessLogic.AppHost
{

	/// <summary>
	/// One instance serves as the environment for the folder storage manager, web projects,
	/// licensing and backup code, through the interfaces listed here.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public abstract class RuntimeBusinessLogicHost : RuntimeBaseHost, IRuntimeBusinessLogicHost, IFolderStorageEnvironment, IWebEnvironment, ILicensingAppHostConnector, IBackupEnvironment
	{
		#region local instance variables

		/// <summary>
		/// Keyed by the path string exactly as passed to ReadHtmlResourceFile; entries are only
		/// added, so an edited file keeps its first-read text for the life of the host.
		/// </summary>
		private readonly Dictionary<string, string> _cacheForReadHtmlResourceFile = new Dictionary<string, string>();

		private readonly FolderStorageManager _folderStorageManager;

		/// <summary>
		/// Captured in InitializeInstance before the global storage object exists, so it reflects
		/// whether settings.xml was on disk at start.
		/// </summary>
		private bool _globalSettingsFilePathExistsOnStartup;

		/// <summary>
		/// Re-entry guard for resolveMacro: a lookup that triggers another macro resolution returns
		/// without replacing anything instead of recursing.
		/// </summary>
		private bool _insideResolve;

		private bool _reloadWebProjectOnFolderPathChange = true;

		/// <summary>
		/// Created lazily by the WebProject getter or ClearWebProject; several properties read the
		/// field directly so that asking for a setting does not create a project.
		/// </summary>
		private WebProject _webProject;

		private PlugInManager _plugInManager;

		private ThemeManager _themeManager;

		#endregion

		#region Construction and disposal

		/// <summary>
		/// The folder storage manager gets this host as its environment before any folder property
		/// is read. LogCentral's static macro resolver is then pointed at this instance, so a later
		/// host instance would replace it.
		/// </summary>
		protected RuntimeBusinessLogicHost()
		{
			_folderStorageManager = new FolderStorageManager(this);

			LogCentral.MacroResolver = new ExpandFilePathMacrosResolverWrapper(resolveMacro);
		}
		#endregion

		#region public static methods

		/// <summary>
		/// ExecuteOnlineCommand hands its finished URL to this method.
		/// </summary>
		public abstract void ShellExecute(string url);

		public abstract string HighLevelExpandParameters(string url);

		#endregion

		#region public abstract methods

		public abstract LayoutManager LayoutManager { get; }

		public abstract string PreviewWebServerBaseUrl { get; }

		public abstract string PreviewWebServerGetFileUrl { get; }

		public abstract string OutputPreviewWebServerBaseUrl { get; }

		public abstract string PreviewWebServerInlineEditingBaseUrl { get; }

		public abstract IWebProxy GetProxy();

		/// <summary>
		/// restarts sql cache manager, all persistent items will be lost
		/// any item in sql cache is lost
		/// </summary>
		public abstract void ClearSqlCacheManager();

		/// <summary>
		/// any item in app cache is lost
		/// </summary>
		public abstract void ClearAppCacheManager();

		#endregion

		#region IPersistantHostExtended Members

		/// <summary>
		/// Both storages are assigned in InitializeInstance and are null until it runs.
		/// </summary>
		public IPersistentPairStorage GlobalPersistentStorage { get; private set; }

		public IPersistentPairStorage UserPersistentStorage { get; private set; }

		public bool GlobalSettingsFilePathExistsOnStartup
		{
			get { return _globalSettingsFilePathExistsOnStartup; }
		}

		#endregion

		#region IRuntimeBusinessLogicHost Members

		public bool WantPerformFirstStartOperations
		{
			get { return _folderStorageManager.WantPerformFirstStartOperations; }
			set { _folderStorageManager.WantPerformFirstStartOperations = value; }
		}

		#endregion

		#region IApplicationFolderStorageManager Members

		public ZlpDirectoryInfo PackagingFolder
		{
			get { return _folderStorageManager.PackagingFolder; }
		}

		public ZlpDirectoryInfo StationaryNewFolder
		{
			get { return _folderStorageManager.StationaryNewFolder; }
		}

		public ZlpDirectoryInfo StationaryNewImportFolder
		{
			get { return _folderStorageManager.StationaryNewImportFolder; }
		}

		public ZlpDirectoryInfo MiscSettingsFolderPath
		{
			get { return _folderStorageManager.MiscSettingsFolderPath; }
		}

		/// <summary>
		/// Keeps the event subscribers of the old project and moves them onto the new one, so
		/// handlers added by the WebProject getter survive a clear. When no project exists yet, a
		/// fresh one is made with the same handlers the WebProject getter wires.
		/// </summary>
		public void ClearWebProject()
		{
			// With no project yet, this branch matches the WebProject getter, so the handlers are
			// subscribed exactly once.
			if (_webProject == null)
			{
				_webProject = ManufactureNewWebProject(false);

				_webProject.Events.Loaded.Add(WebProjectLoaded);
				_webProject.Events.Closed.Add(WebProjectClosed);
				_webProject.Events.Closing.Add(WebProjectClosing);
				return;
			}

			// The old Events object is captured before Clear and Dispose so its subscriber lists
			// can be assigned to the replacement.
			WebProjectEvents whatToKeep = _webProject.Events;
			_webProject.Clear();

			((IDisposable)_webProject).Dispose();
			_webProject = null;

			_webProject = ManufactureNewWebProject(false);

			_webProject.Events.Assign(whatToKeep);
		}

		public ILicenseCheckInformer LicenseCheckInformer { get; set; }

		public bool ReloadWebProjectOnFolderPathChange
		{
			get { return _reloadWebProjectOnFolderPathChange; }
			set { _reloadWebProjectOnFolderPathChange = value; }
		}

		#endregion

		#region public properties

		public bool IsNonblockingGui { get; protected set; }

		public LicenseManager LicenseManager { get; private set; }

		/// <summary>
		/// Returns the text before the first hyphen of the current key; for example, key
		/// "ABC-123-XYZ" gives "ABC". The result is empty when there is no manager, version or key,
		/// or when the key has no hyphen or starts with one, because idx is then -1 or 0.
		/// </summary>
		public override string ApplicationLicenseShortName
		{
			get
			{
				LicenseManager ll = LicenseManager;

				if (ll == null || ll.CurrentVersion == null)
				{
					return string.Empty;
				}

				string licenseKey = ll.CurrentKey;
				if (string.IsNullOrEmpty(licenseKey))
				{
					return string.Empty;
				}

				int idx = licenseKey.IndexOf('-');
				if (idx <= 0)
				{
					return string.Empty;
				}

				return licenseKey.Substring(0, idx);
			}
		}

		public FolderStorageManager FolderStorageManager
		{
			get { return _folderStorageManager; }
		}

		public ZlpDirectoryInfo RootInstallationFolder
		{
			get { return _folderStorageManager.RootInstallationFolder; }
		}

		public ZlpDirectoryInfo BackupFolder
		{
			get { return _folderStorageManager.BackupFolder; }
		}

		public ZlpDirectoryInfo WidgetsFolder
		{
			get { return _folderStorageManager.WidgetsFolder; }
		}

		public ZlpDirectoryInfo ApplicationsFolder
		{
			get { return _folderStorageManager.ApplicationsFolder; }
		}

		public override ZlpDirectoryInfo ApplicationResourcesFolder
		{
			get { return _folderStorageManager.ApplicationResourcesFolder; }
		}

		public override ZlpDirectoryInfo ApplicationPlugInsFolder
		{
			get { return _folderStorageManager.ApplicationPlugInsFolder; }
		}

		public ZlpDirectoryInfo ProjectsFolder
		{
			get { return _folderStorageManager.ProjectsFolder; }
		}

		public ZlpDirectoryInfo DocumentationFolder
		{
			get { return _folderStorageManager.DocumentationFolder; }
		}

		public ZlpDirectoryInfo StationaryFolder
		{
			get { return _folderStorageManager.StationaryFolder; }
		}

		public ZlpDirectoryInfo LogFilesFolder
		{
			get { return _folderStorageManager.LogFilesFolder; }
		}

		public ZlpDirectoryInfo GlobalLayoutsFolder
		{
			get { return _folderStorageManager.GlobalLayoutsFolder; }
		}

		public ZlpDirectoryInfo LayoutsFolder
		{
			get { return GlobalLayoutsFolder; }
		}

		public ZlpDirectoryInfo BranchesFolder
		{
			get { return _folderStorageManager.GlobalBranchesFolder; }
		}

		/// <summary>
		/// The project-local folder comes first and only when a project is loaded and the folder
		/// exists, followed by the global folder, so the array holds one or two entries in that
		/// order.
		/// </summary>
		public DirectoryInfo[] LayoutsFolders
		{
			get
			{
				var result = new List<DirectoryInfo>();

				var webProject = _webProject;
				if (webProject != null && webProject.IsLoaded)
				{
					var localLayoutsFolder = webProject.SettingsGeneral.LocalLayoutsFolder;
					if (localLayoutsFolder != null && localLayoutsFolder.Exists)
					{
						result.Add(localLayoutsFolder);
					}
				}

				result.Add(GlobalLayoutsFolder);
				return result.ToArray();
			}
		}

		public DirectoryInfo[] ThemesFolders
		{
			// Exactly one folder, the Themes subfolder of the stationary folder, returned without
			// checking that it exists.
			get { return new DirectoryInfo[] { StationaryFolder.CombineDirectory("Themes") }; }
		}

		public PlugInManager PlugInManager
		{
			// Built with this host on first read, then reused.
			get { return _plugInManager ??= new PlugInManager(this); }
		}

		public bool WantDisablePlugIns
		{
			get { return ProducerCommandLineInfo.Current.WantDisablePlugIns; }
		}

		public ThemeManager ThemeManager
		{
			get { return _themeManager ??= new ThemeManager(this); }
		}

		#endregion

		#region public virtual properties

		public override ZlpDirectoryInfo CurrentUserStorageBaseFolderPath
		{
			get { return _folderStorageManager.CurrentUserStorageBaseFolderPath; }
		}

		public override ZlpFileInfo ExternalConfigurationFilePath
		{
			get { return _folderStorageManager.ExternalConfigurationFilePath; }
		}

		public abstract string ExpandCommonUrlParameters(string url);

		/// <summary>
		/// Null: the folder storage manager takes its default place for the kind.
		/// </summary>
		public virtual DirectoryInfo GetAlternativeFolderPath(FolderStorageKind kind)
		{
			return null;
		}

		WebProject IWebEnvironment.Project
		{
			get { return WebProject; }
		}

		/// <summary>
		/// The first read creates the project and subscribes the three host handlers;
		/// ClearWebProject carries these subscriptions over when it replaces the project.
		/// </summary>
		public WebProject WebProject
		{
			get
			{
				if (_webProject == null)
				{
					_webProject = ManufactureNewWebProject(false);

					_webProject.Events.Loaded.Add(WebProjectLoaded);
					_webProject.Events.Closed.Add(WebProjectClosed);
					_webProject.Events.Closing.Add(WebProjectClosing);
				}

				return _webProject;
			}
		}

		public Encoding WrittenTextFileEncoding
		{
			get
			{
				// Reads the field instead of WebProject so no project is created; UTF-8 applies
				// until a project is loaded.
				WebProject webProject = _webProject;
				if (webProject == null || !webProject.IsLoaded)
				{
					return Encoding.UTF8;
				}

				return webProject.SettingsGeneral.WrittenTextFileEncoding;
			}
		}

		public bool WriteTextFilesWithBomIfApplicable
		{
			get
			{
				// Writes a byte-order mark by default while no project is loaded.
				WebProject webProject = _webProject;
				if (webProject == null || !webProject.IsLoaded)
				{
					return true;
				}

				return webProject.SettingsGeneral.WriteTextFilesWithBomIfApplicable;
			}
		}
		#endregion

		#region public methods

		/// <summary>
		/// The returned project is not stored in _webProject and gets no host event handlers. Each
		/// "as" cast yields null for an environment interface the concrete host does not implement.
		/// </summary>
		public WebProject ManufactureNewWebProject(bool isReadOnly)
		{
			// The context hands on the environments that this host (or its subclass) provides.
			var context = new WebProjectContext
			{
				WebEnvironment = this,
				CachingEnvironment = this as ICachingEnvironment,
				PersistanceEnvironment = this as IPersistanceEnvironment,
				GlobalFolderEnvironment = this,
				PreviewOutputWebServerEnvironment = this as IPreviewOutputWebServerEnvironment,
				WebNotificationEnvironment = this as IWebNotificationEnvironment
			};
			WebProject webProject = new WebProject(context, isReadOnly ? ReadOnlyMode.ReadOnly : ReadOnlyMode.Writable);
			// The locator takes the finished project, so it can only be attached after
			// construction.
			webProject.Context.LayoutAndVariantLocator = new Layouts.Templates.Locator.DefaultLayoutAndVariantLocator(webProject);

			return webProject;
		}
		#endregion

		#region ILicensingAppHostConnector implementation

		/// <summary>
		/// Writes go into the storage decideStorage picks for the name, and RestoreLicenseValue
		/// uses the same choice, so a name is read from where it was written.
		/// </summary>
		void ILicensingAppHostConnector.StoreLicenseValue(string name, object value)
		{
			PersistanceHelper.SaveValue(decideStorage(name), name, value);
		}

		object ILicensingAppHostConnector.RestoreLicenseValue(string name)
		{
			return PersistanceHelper.RestoreValue(decideStorage(name), name);
		}

		/// <summary>
		/// This host keeps no values of an earlier version: none to migrate.
		/// </summary>
		object ILicensingAppHostConnector.RestorePreviousLicenseValue(string name)
		{
			return null;
		}

		public AppHostKind GetCurrentAppHostKind()
		{
			return AppHostKind.Unknown;
		}

		/// <summary>
		/// Only NumberOfFolders is answered, by counting the current project's folders. Reading
		/// WebProject creates an empty project if none exists; any other feature throws.
		/// </summary>
		int ILicensingAppHostConnector.GetCurrentFeatureValue(FeatureTypes featureType)
		{
			switch (featureType)
			{
				case FeatureTypes.NumberOfFolders:
					return WebProject.PageManager.GetAllProjectFolders().Count;
			}

			throw new Exception(string.Format(Properties.Resources.RuntimeBusinessLogicHost_GetCurrentFeatureValue_UnknownFeature, featureType));
		}

		/// <summary>
		/// Application.Exit asks every WinForms message loop to end and then returns, so the caller
		/// keeps running until the loops stop.
		/// </summary>
		void ILicensingAppHostConnector.TerminateApplicationImmediately()
		{
			ForcedApplicationExit = true;
			Application.Exit();
		}

		#endregion

		#region public virtual methodes

		public virtual void ExecuteOnlineCommand(string command, IDictionary<string, string> additionalParameters)
		{
			string url = GetOnlineCommandUrl(command);

			// additional url parameters
			if (additionalParameters != null && additionalParameters.Count > 0)
			{
				StringBuilder strAdditionalParameters = new StringBuilder();

				foreach (KeyValuePair<string, string> kvp in additionalParameters)
				{
					if (strAdditionalParameters.Length > 0)
					{
						strAdditionalParameters.Append('&');
					}

					strAdditionalParameters.AppendFormat("{0}={1}", PathHelper.UrlEncode(kvp.Key), PathHelper.UrlEncode(kvp.Value));
				}

				// Trimming first keeps a base that ends in "?" or "&" from producing "?&" or "&&"
				// at the join.
				url = url.TrimEnd('&', '?');
				string txt = strAdditionalParameters.ToString().TrimStart('&', '?');
				// Uses "&" if the trimmed base already has a query part, otherwise "?" to start
				// one.
				url = String.Format("{0}{1}{2}", url, (url.Contains("?") ? "&" : "?"), txt);
			}

			ShellExecute(url);
		}
		#endregion

		#region non public methods

		/// <summary>
		/// A missing file throws before anything is cached, so the next call with that name tries
		/// the disk again.
		/// </summary>
		public string ReadHtmlResourceFile(string fileNameOrRelativePath)
		{
			string retval;

			if (_cacheForReadHtmlResourceFile.TryGetValue(fileNameOrRelativePath, out retval))
			{
				return retval;
			}

			ZlpFileInfo fi = new ZlpFileInfo(ZlpPathHelper.Combine(ApplicationResourcesFolder.FullName, fileNameOrRelativePath));
			if (!fi.Exists)
			{
				throw new Exception(string.Format(Properties.Resources.RuntimeBusinessLogicHost_ReadHtmlResourceFile_FileNotFound, fi.FullName));
			}

			retval = readTextFile(fi);

			_cacheForReadHtmlResourceFile[fileNameOrRelativePath] = retval;

			return retval;
		}

		/// <summary>
		/// Order matters here. The storages and PersistanceHelper must be ready before the license
		/// manager, whose connector (this host) stores and restores through them. The base
		/// initialization runs last, after the manufacturer flag is set and the portable check has
		/// passed.
		/// </summary>
		protected override void InitializeInstance()
		{
			ZlpFileInfo activationFilePath = new ZlpFileInfo(ZlpPathHelper.Combine(MiscSettingsFolderPath.FullName, "settings.xml"));
			_globalSettingsFilePathExistsOnStartup = activationFilePath.Exists;

			GlobalPersistentStorage = new PersistentXmlFilePairStorage
			{
				FilePath = activationFilePath.FullName,
				AsyncStore = true
			};
			UserPersistentStorage = new PersistentXmlFilePairStorage
			{
				FilePath = ZlpPathHelper.Combine(MiscSettingsFolderPath.FullName, string.Format("settings-{0}@{1}.xml", Environment.UserName.ToLowerInvariant()
					, Environment.UserDomainName.ToLowerInvariant())),
				AsyncStore = true
			};

			((PersistentXmlFilePairStorage)GlobalPersistentStorage).Error += GlobalPersistentStorageError;
			((PersistentXmlFilePairStorage)UserPersistentStorage).Error += UserPersistentStorageError;


			//
			// now that we have the filenames for the storages, we can....
			//

			PersistanceHelper.Storage = UserPersistentStorage;


			// The one instance that the rest of the program reads (LicenseManager.Instance).
			LicenseManager = LicenseManager.Instance;
			LicenseManager.Initialize(this);
			LicenseManager.RestoreLicenseFromPersistentStorage();

			// The installation counts as a manufacturer's if any of three conditions holds: the
			// license has the isolated-port feature, the license version is a manufacturer
			// version, or the app config sets isManufacturerInstallation.
			if (LicenseManager.HasFeature(FeatureTypes.PreviewServerBasisIsolatedPort) || LicenseManager.CurrentVersion.VersionType == VersionTypes.Manufacturer
				|| ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["isManufacturerInstallation"]))
			{
				IsManufacturerInstallation = true;
			}

			// A portable start without the portable-installation license feature aborts before the
			// base host initializes.
			if (ProducerCommandLineInfo.Current.IsPortable && !LicenseManager.HasFeature(FeatureTypes.PortableInstallation))
			{
				throw new Exception(Properties.Resources.RuntimeBusinessLogicHost_InitializeInstance_NonPortable);
			}

			base.InitializeInstance();
		}

		private static void GlobalPersistentStorageError(object sender, PersistentPairStorageErrorEventArgs e)
		{
			doHandlePersistentStorageError(e);
		}

		private static void UserPersistentStorageError(object sender, PersistentPairStorageErrorEventArgs e)
		{
			doHandlePersistentStorageError(e);
		}

		/// <summary>
		/// While RetryCount is at most 2 the storage is told to repeat the operation; once it
		/// exceeds 2, the error is handed back to be treated as an exception.
		/// </summary>
		private static void doHandlePersistentStorageError(PersistentPairStorageErrorEventArgs args)
		{
			// this will eventually lose settings, but the whole app won't crash or freeze
			// optimally I should give a bloody warning, but I don't have one as log option reading 
			// is related to the same settings again ....

			if (args.RetryCount <= 2)
			{
				// Pending window messages are processed and the rest of the time slice is given up
				// before the storage retries.
				Application.DoEvents();
				Thread.Sleep(0);

				args.Result = CheckHandleExceptionResult.Repeat;
				return;
			}

			args.Result = CheckHandleExceptionResult.HandleAsException;
		}

		/// <summary>
		/// IsExiting makes sure Exiting is raised only once. Flushing again after base.ExitInstance
		/// writes out values stored during the base shutdown.
		/// </summary>
		protected override void ExitInstance()
		{
			if (!IsExiting)
			{
				IsExiting = true;
				OnExiting(EventArgs.Empty);
			}

			var storeOnExitGlobalStorage = GlobalPersistentStorage as PersistentXmlFilePairStorage;
			var storeOnExitUserStorage = UserPersistentStorage as PersistentXmlFilePairStorage;

			//
			// make a full flush before - previously the WatchDog shutdown operation froze because the storage wasn't fully
			// flushed on its own.
			//
			if (storeOnExitGlobalStorage != null)
			{
				storeOnExitGlobalStorage.AsyncStore = false;
				storeOnExitGlobalStorage.Flush();
			}
			if (storeOnExitUserStorage != null)
			{
				storeOnExitUserStorage.AsyncStore = false;
				storeOnExitUserStorage.Flush();
			}

			base.ExitInstance();

			if (storeOnExitGlobalStorage != null)
			{
				// hopefully yet only a left over async task
				storeOnExitGlobalStorage.AsyncStore = false;
				storeOnExitGlobalStorage.Flush();
			}
			if (storeOnExitUserStorage != null)
			{
				storeOnExitUserStorage.AsyncStore = false;
				storeOnExitUserStorage.Flush();
			}
		}

		/// <summary>
		/// Reads the file with its detected encoding and replaces $(ThisFolderPathVirtual) with a
		/// file URL of the file's folder. The text then goes through LogCentral's path-macro
		/// expansion, whose resolver this host set in its constructor.
		/// </summary>
		private static string readTextFile(ZlpFileInfo filePath)
		{
			ZlpDirectoryInfo directoryInfo = filePath.Directory;
			if (directoryInfo == null)
			{
				throw new NullReferenceException();
			}

			Encoding encoding;
			string text = UnicodeString.ReadTextFile(filePath, out encoding);

			string path = directoryInfo.FullName;
			string fileUrl = ProducerPathHelper.ConvertFilePathToFileUrl(path);
			fileUrl = ZlpPathHelper.SetForwardSlashEnd(ZlpPathHelper.SetForwardSlashBegin(fileUrl, false), false);

			text = text.Replace("$(ThisFolderPathVirtual)", fileUrl);

			text = LogCentral.ExpandFilePathMacros(text);

			return text;
		}

		/// <summary>
		/// These handlers forward project events to the virtual hooks, so subclasses can react
		/// without subscribing themselves.
		/// </summary>
		private void WebProjectLoaded(object sender, EventArgs e)
		{
			OnWebProjectLoaded();
		}

		private void WebProjectClosing(object sender, EventArgs e)
		{
		}

		private void WebProjectClosed(object sender, EventArgs e)
		{
			OnWebProjectClosed();
		}

		protected virtual void OnWebProjectLoaded()
		{
		}

		protected virtual void OnWebProjectClosed()
		{
		}

		/// <summary>
		/// Returns the parent of the folder holding the assembly of the concrete host type; for
		/// example, C:\App\bin\Host.dll gives C:\App. Trailing separators are trimmed so the parent
		/// is computed from the folder name itself.
		/// </summary>
		public ZlpDirectoryInfo GetRootInstallationFolder()
		{
			Assembly thisAssembly = GetType().Assembly;

			string thisAssemblyFolderPath = ZlpPathHelper.GetDirectoryPathNameFromFilePath(thisAssembly.Location);
			if (thisAssemblyFolderPath == null)
			{
				throw new Exception();
			}
			string retval = ZlpPathHelper.GetParentPath(thisAssemblyFolderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
			return new ZlpDirectoryInfo(retval);
		}

		/// <summary>
		/// Returns the assembly folder without going up a level; for C:\App\bin\Host.dll this is
		/// C:\App\bin.
		/// </summary>
		public ZlpDirectoryInfo GetApplicationsFolder()
		{
			Assembly thisAssembly = GetType().Assembly;

			string thisAssemblyFolderPath = ZlpPathHelper.GetDirectoryPathNameFromFilePath(thisAssembly.Location);
			if (thisAssemblyFolderPath == null)
			{
				throw new Exception();
			}
			string retval = thisAssemblyFolderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			return new ZlpDirectoryInfo(retval);
		}

		#endregion

		#region non public methods

		/// <summary>
		/// The match is case-insensitive: "ProductActivationKey" goes to the per-user storage,
		/// while "LicenseKey" or a null name goes to the global one.
		/// </summary>
		private IPersistentPairStorage decideStorage(string name)
		{
			if (name != null && name.ToLowerInvariant().Contains("activation"))
			{
				return UserPersistentStorage;
			}

			return GlobalPersistentStorage;
		}

		#endregion

		/// <summary>
		/// Only the exact, case-sensitive name CurrentUserStorageBaseFolderPath is replaced. Any
		/// other name, or a call made while a resolve is running, leaves the passed-in value
		/// unchanged.
		/// </summary>
		private void resolveMacro(string macroName, ref string macroValueToReplaceWith)
		{
			if (!_insideResolve)
			{
				_insideResolve = true;
				try
				{
					switch (macroName) // case sensitive
					{
						case "CurrentUserStorageBaseFolderPath":
							macroValueToReplaceWith = FolderStorageManager.CurrentUserStorageBaseFolderPath.FullName;
							break;
					}
				}
				finally
				{
					_insideResolve = false;
				}
			}
		}
	}
}
