using System.Configuration;
using System.IO;
using System.Reflection;
using ZetaLongPaths;

namespace NorvoFen.RuntimeBusinessLogic.FolderStorages
{
	/// <summary>
	/// Tells where the program's folders are. Each folder is decided from an ordered list of
	/// candidates: an app setting ("alternative…FolderPath") first, then the default locations
	/// below the per-user storage, the packaging or the installation folder.
	/// </summary>
	public class FolderStorageManager
	{
		private readonly IFolderStorageEnvironment _environment;
		private bool _wantPerformFirstStartOperations = true;

		public FolderStorageManager(IFolderStorageEnvironment environment)
		{
			_environment = environment;
		}

		#region Base folders

		public ZlpDirectoryInfo RootInstallationFolder =>
			_environment.GetAlternativeFolderPath(FolderStorageKind.RootInstallation) ??
			new DirectoryInfo(Path.GetDirectoryName((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location));

		public ZlpDirectoryInfo PackagingFolder =>
			_environment.GetAlternativeFolderPath(FolderStorageKind.Packaging) ?? RootInstallationFolder;

		public ZlpDirectoryInfo CurrentUserStorageBaseFolderPath => PackagingFolder;

		public ZlpDirectoryInfo ApplicationsFolder => RootInstallationFolder;

		public ZlpDirectoryInfo DocumentationFolder => PackagingFolder;

		#endregion

		#region Folders with an app setting

		public ZlpDirectoryInfo ApplicationResourcesFolder =>
			decide("alternativeResourcesFolderPath", fallback(ApplicationsFolder, "Resources"));

		public ZlpDirectoryInfo ApplicationPlugInsFolder =>
			decide("alternativePlugInsFolderPath", fallback(ApplicationsFolder, "PlugIns"));

		public ZlpDirectoryInfo StationaryFolder =>
			decide("alternativeStationaryFolderPath", location(CurrentUserStorageBaseFolderPath, "Stationary"), fallback(PackagingFolder, "Stationary"));

		public ZlpDirectoryInfo UserLayoutsFolder =>
			create(decide("alternativeLayoutFolderPath", fallback(CurrentUserStorageBaseFolderPath, "Layouts")));

		public ZlpDirectoryInfo GlobalLayoutsFolder =>
			decide("alternativeGlobalLayoutFolderPath", fallback(RootInstallationFolder, "Layouts"));

		public ZlpDirectoryInfo GlobalBranchesFolder =>
			create(decide("alternativeBranchFolderPath", fallback(CurrentUserStorageBaseFolderPath, "Branches")));

		public ZlpDirectoryInfo MiscSettingsFolderPath =>
			create(decide("alternativeSettingsFolderPath", fallback(CurrentUserStorageBaseFolderPath, "Settings")));

		public ZlpDirectoryInfo BackupFolder =>
			create(decide("alternativeBackupFolderPath", fallback(CurrentUserStorageBaseFolderPath, "Backup")));

		#endregion

		#region Folders below another folder (not created on access)

		public ZlpDirectoryInfo ProjectsFolder => CurrentUserStorageBaseFolderPath.CombineDirectory("Projects");

		public ZlpDirectoryInfo LogFilesFolder => CurrentUserStorageBaseFolderPath.CombineDirectory("LogFiles").CheckCreate();

		public ZlpDirectoryInfo UserHtmlFragmentsFolder => CurrentUserStorageBaseFolderPath.CombineDirectory("HtmlFragments");

		public ZlpDirectoryInfo DownloadedDynamicCodeBaseFolderPath => CurrentUserStorageBaseFolderPath.CombineDirectory("DynamicCode");

		public ZlpDirectoryInfo WidgetsFolder => StationaryFolder.CombineDirectory("Widgets");

		public ZlpDirectoryInfo GlobalHtmlFragmentsFolder => StationaryFolder.CombineDirectory("HtmlFragments");

		public ZlpDirectoryInfo StationaryNewFolder => StationaryFolder.CombineDirectory("New");

		public ZlpDirectoryInfo StationaryNewImportFolder => StationaryFolder.CombineDirectory("NewImport");

		public ZlpDirectoryInfo ShopFilesFolder => StationaryFolder.CombineDirectory("Shop");

		public ZlpDirectoryInfo ShopWidgetsFolder => ShopFilesFolder.CombineDirectory("Widgets");

		public ZlpDirectoryInfo ServerBackendFilesFolder => StationaryFolder.CombineDirectory("ServerBackend");

		public ZlpDirectoryInfo BoilerplateNewLayoutFolder => StationaryFolder.CombineDirectory("Boilerplates", "NewLayout");

		public ZlpDirectoryInfo BoilerplatePhpFileTransferServerFilesFolder => StationaryFolder.CombineDirectory("Boilerplates", "PhpFileTransferServer");

		public ZlpDirectoryInfo ImageCompressionFolder => ApplicationsFolder.CombineDirectory("ImageCompression");

		// The global and user places that the layout scopes search (Layouts/Scopes/FolderScopeController).
		public ZlpDirectoryInfo GlobalProjectTemplatesFolder => StationaryFolder.CombineDirectory("ProjectTemplates");

		public ZlpDirectoryInfo ShopWidgetsInactiveFolder => ShopFilesFolder.CombineDirectory("WidgetsInactive");

		public ZlpDirectoryInfo ArticleGroupsFolder => StationaryFolder.CombineDirectory("ArticleGroups");

		public ZlpDirectoryInfo BoilerplateFolder => StationaryFolder.CombineDirectory("Boilerplates");

		public ZlpDirectoryInfo InjectedLayoutFolder => StationaryFolder.CombineDirectory("InjectedLayouts");

		public ZlpDirectoryInfo BoilerplateSatelliteFileTransferServerFilesFolder => BoilerplateFolder.CombineDirectory("SatelliteFileTransferServer");

		public ZlpDirectoryInfo UserProjectTemplatesFolder => CurrentUserStorageBaseFolderPath.CombineDirectory("ProjectTemplates");

		public ZlpDirectoryInfo UserWidgetsFolder => CurrentUserStorageBaseFolderPath.CombineDirectory("Widgets");

		public ZlpDirectoryInfo UserArticleGroupsFolder => CurrentUserStorageBaseFolderPath.CombineDirectory("ArticleGroups");

		public ZlpDirectoryInfo UserInjectedLayoutFolder => CurrentUserStorageBaseFolderPath.CombineDirectory("InjectedLayouts");

		#endregion

		/// <summary>
		/// A configured path is used as given. Otherwise the settings file is named after the entry
		/// assembly, e.g. "App.exe" gives "App.settings.config" in the settings folder.
		/// </summary>
		public ZlpFileInfo ExternalConfigurationFilePath
		{
			get
			{
				string configured = _environment.ExpandCommonUrlParameters(ConfigurationManager.AppSettings["externalConfigurationFilePath"]);
				if (!string.IsNullOrEmpty(configured)) return new ZlpFileInfo(configured);

				string asmLocation = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location;
				return MiscSettingsFolderPath.CombineFile(Path.GetFileNameWithoutExtension(asmLocation) + ".settings.config");
			}
		}

		/// <summary>
		/// True until a caller sets it to false.
		/// </summary>
		public bool WantPerformFirstStartOperations
		{
			get { return _wantPerformFirstStartOperations; }
			set { _wantPerformFirstStartOperations = value; }
		}

		private ZlpDirectoryInfo decide(string appSettings, params FolderStoreLocation[] defaults)
		{
			var locations = new FolderStoreLocation[defaults.Length + 1];
			locations[0] = new FolderStoreLocation(false, _environment, appSettings);
			defaults.CopyTo(locations, 1);
			return locations.DecideFolder();
		}

		private FolderStoreLocation location(ZlpDirectoryInfo parent, string name) =>
			new FolderStoreLocation(false, _environment, new DirectoryInfo(Path.Combine(parent.FullName, name)));

		private FolderStoreLocation fallback(ZlpDirectoryInfo parent, string name) =>
			new FolderStoreLocation(true, _environment, new DirectoryInfo(Path.Combine(parent.FullName, name)));

		private static ZlpDirectoryInfo create(ZlpDirectoryInfo folder) => folder?.CheckCreate();
	}
}
