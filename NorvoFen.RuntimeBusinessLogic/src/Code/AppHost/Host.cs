namespace NorvoFen.RuntimeBusinessLogic.Code.AppHost {
  using System;
  using System.Collections.Generic;
  using System.Configuration;
  using System.IO;
  using System.Runtime.CompilerServices;
  using System.Windows.Forms;
  using Localization;
  using PlugIns;
  using PlugInConnector;
  using RuntimeBase.Code.App;
  using Tools;
  using Webbing;
  using Webbing.Projects;
  using Localization.CustomCodeGenerator;
  using Ralvenor.EnterpriseLibrary.Common;
  using Ralvenor.EnterpriseLibrary.Common.IO;
  using Ralvenor.EnterpriseLibrary.Logging;
  using Ralvenor.EnterpriseLibrary.Tools.Storage;
  using Ralvenor.EnterpriseLibrary.Windows.Persistance;
  using RuntimeBase.Code;
  using RuntimeBase.Code.AppHost;
  using RuntimeBase.Code.Sys;
  using Sys;
  using Template.Layouts;
  using Template.ColorSchemes;
  using FolderStorages;
  using Ralvenor.EnterpriseLibrary.Logging.Init;
  using LogCentralInitFileBuilder=NorvoFen.RuntimeBusinessLogic.Code.Sys.LogCentralInitFileBuilder;
  using Licensing;
  using System.Text;
  using System.Threading;

  /// <summary>
  /// host or renderer
  /// </summary>
  public abstract class Host: RuntimeBase.Code.AppHost.Host, IWebEnvironment {
    #region fields
    /// <summary>
    /// Raised when a plugin loading error occure. Can be used to show the
    /// invalidity of plugins e.g. in a GUI.
    /// </summary>
    public event EventHandler<PluginLoadFailedEventArgs> PluginLoadFailed;
    /// <summary>
    /// Created lazily by the WebProject getter, which also wires the Loaded, Closing and Closed
    /// handlers; code that reads this field directly must expect null until then.
    /// </summary>
    private WebProject _webProject;
    private PlugInManager _plugInManager;
    private readonly FolderStorageManager _folderStorageManager;
    private IPersistentPairStorage _globalPersistentStorage;
    private IPersistentPairStorage _userPersistentStorage;
    /// <summary>
    /// Captured in InitializeInstance before any storage object is created, so it reflects whether
    /// settings.xml existed before this run could write it.
    /// </summary>
    private bool _globalSettingsFilePathExistsOnStartup;
    private bool _reloadWebProjectOnFolderPathChange = true;
    #endregion

    #region creation & disposion
    protected Host() {
      // The folder storage manager is built before the macro resolver is registered, because
      // resolveMacro reads CurrentUserStorageBaseFolderPath from it.
      _folderStorageManager = new FolderStorageManager(this);
      // Registered on the shared LogCentral, so the most recently constructed host answers macro
      // lookups for the whole process.
      LogCentral.MacroResolver = new ExpandFilePathMacrosResolverWrapper(resolveMacro);
    }
    #endregion

    #region Current
    /// <summary>
    /// The current host instance.
    /// </summary>
    public static Host Current {
      // Null when the base class's current instance is not a host of this type.
      get { return current as Host; }
    }
    #endregion

    #region ReadHtmlResourceFile
    /// <summary>
    /// Reads a HTML resource file from the hosting environment. This could
    /// be the installation folder or some server or other path. Relative URLs
    /// inside the file are transformed into absolute ones. The result is
    /// cached internally for the host.
    /// </summary>
    /// <param name="fileNameOrRelativePath">the file name or path to read from
    ///   the language dependent application resource folder.</param>
    /// <returns>the text that has been read. Relative URLs are precessed.</returns>
    public override string ReadHtmlResourceFile(string fileNameOrRelativePath) {
      string result;
      // Cached by the exact argument string, so "a.html" and ".\a.html" are read and stored
      // separately; a cached entry is never refreshed, even when the file changes on disk or the
      // language folder changes.
      if (_cacheFor_ReadHtmlResourceFile.TryGetValue(fileNameOrRelativePath, out result)) {
        return result;
      }
      // Relative to the language dependent resource folder; a file missing there makes
      // readTextFile fail and nothing is cached.
      FileInfo filePath=new FileInfo(PathHelper.Combine(LanguageDependentApplicationResourcesFolder.FullName, fileNameOrRelativePath));
      result=readTextFile(filePath);
      _cacheFor_ReadHtmlResourceFile[fileNameOrRelativePath]=result;
      return result;
    }

    /// <summary>
    /// Not synchronized, so concurrent callers may each read the file, and one write can overwrite
    /// the other.
    /// </summary>
    private readonly Dictionary<string,string> _cacheFor_ReadHtmlResourceFile=new Dictionary<string,string>();
    #endregion //ReadHtmlResourceFile

    #region ClearWebProject
    /// <summary>
    /// Entlädt das aktuelle Webprojekt. Z.b. sinnvoll beim Schließen des Host-Fensters.
    /// </summary>
    public void ClearWebProject() {
      // Goes through the property, so calling this before any project was touched still creates an
      // empty project and wires its events.
      WebProject.Clear();
    }
    #endregion

    #region Persistent storages
    /// <summary>
    /// The storage for the global settings.
    /// </summary>
    public override IPersistentPairStorage GlobalPersistentStorage {
      get { return _globalPersistentStorage; }
    }

    /// <summary>
    /// The storage for the per-user settings.
    /// </summary>
    public override IPersistentPairStorage UserPersistentStorage {
      get { return _userPersistentStorage; }
    }
    #endregion

    #region Plugins
    /// <summary>
    /// The instance of the plugin manager.
    /// </summary>
    public PlugInManager PlugInManager  {
      get {
        if ( _plugInManager==null ) {
          // The PluginLoadFailed delegate is copied at the moment of creation; handlers subscribed
          // after the first access to this property are never passed to the manager.
          _plugInManager=new PlugInManager(PluginLoadFailed);
        }
        return _plugInManager;
			}
		}
    #endregion

    #region FolderStorageManager
    /// <summary>
    /// The instance of the folder storage manager.
    /// </summary>
    public FolderStorageManager FolderStorageManager {
      get { return _folderStorageManager; }
    }
    #endregion

    #region GlobalSettingsFilePathExistsOnStartup
    /// <summary>
    /// Global settings exist on startup?
    /// </summary>
    public bool GlobalSettingsFilePathExistsOnStartup {
      get { return _globalSettingsFilePathExistsOnStartup; }
    }
    #endregion

    #region performFirstStartOperations
    /// <summary>
    /// Folder storage initialization can do some operations on the first
    /// program start. This property contains whether the current startup
    /// is such a first start.
    /// </summary>
    public bool PerformFirstStartOperations {
      get { return _folderStorageManager.PerformFirstStartOperations; }
    }
    #endregion

    #region folder properties
    /// <summary>
    /// Root path of the application that is one step above the folder the 
    /// executable ia located in.
    /// The path is in native format ('\' path separator and last path 
    /// component has no trailing '\').
    /// 
    /// Example: "1.0.0.151\RalvenorPublisher64.exe" => "\\NorvoFen Rootfolder"
    /// </summary>
    public DirectoryInfo RootInstallationFolder {
      get { return _folderStorageManager.RootInstallationFolder; }
    }

    /// <summary>
    /// Backup path
    /// </summary>
    public DirectoryInfo BackupFolder {
      get { return _folderStorageManager.BackupFolder; }
    }

    /// <summary>
    /// Path of the "One-for-Publishing-objects"-folder where the objects of the active level are stored
    /// </summary>
    public DirectoryInfo ActiveObjectsFolder {
      get { return _folderStorageManager.ActiveObjectsFolder; }
    }

    /// <summary>
    /// Set of executables (x64, x86)
    /// </summary>
    public DirectoryInfo ApplicationsFolder {
      get { return _folderStorageManager.ApplicationsFolder; }
    }

    /// <summary>
    /// Contains temporary files that are created during action packaging
    /// </summary>
    public DirectoryInfo PackagingFolder {
      get { return _folderStorageManager.PackagingFolder; }
    }

    /// <summary>
    /// node global resource folder path. Native path format. Please 
    /// use e.g. GlobalWebStylesheetFolderPath and LocalWebStylesheetFolderPath 
    /// where appropriate.
    /// </summary>
    public override DirectoryInfo ApplicationResourcesFolder {
      get { return _folderStorageManager.ApplicationResourcesFolder; }
    }
    /// <summary>
    /// There we store our plugins
    /// </summary>
    public override DirectoryInfo ApplicationPlugInsFolder {
      get { return _folderStorageManager.ApplicationPlugInsFolder; }
    }
    /// <summary>
    /// There are some resoure files, located and named automatically
    /// according to the current system culure.
    /// </summary>
    public override DirectoryInfo LanguageDependentApplicationResourcesFolder {
      get { return _folderStorageManager.LanguageDependentApplicationResourcesFolder; }
    }

    /// <summary>
    /// node projects folder path
    /// </summary>
    public DirectoryInfo ProjectsFolder {
      get { return _folderStorageManager.ProjectsFolder; }
    }

    /// <summary>
    /// Folder that contains the first-start projects of the stationary.
    /// </summary>
    public DirectoryInfo StationaryFirstStartFolder {
      get { return _folderStorageManager.StationaryFirstStartFolder; }
    }

    /// <summary>
    /// Folder of the documentation.
    /// </summary>
    public DirectoryInfo DocumentationFolder {
      get { return _folderStorageManager.DocumentationFolder; }
    }

    /// <summary>
    /// Folder of the stationary.
    /// </summary>
    public DirectoryInfo StationaryFolder {
      get { return _folderStorageManager.StationaryFolder; }
    }

    /// <summary>
    /// Folder of the templates for the project wizard.
    /// </summary>
    public DirectoryInfo StationaryNewFolder {
      get { return _folderStorageManager.StationaryNewFolder; }
    }

    /// <summary>
    /// Folder of projects that can be received from source control.
    /// </summary>
    public DirectoryInfo StationaryReceiveProjectFolder {
      get { return _folderStorageManager.StationaryReceiveProjectFolder; }
    }

    /// <summary>
    /// Default folder of log files.
    /// </summary>
    public DirectoryInfo LogFilesFolder {
      get { return _folderStorageManager.LogFilesFolder; }
    }

    /// <summary>
    /// Global folder of layouts.
    /// </summary>
    public DirectoryInfo GlobalLayoutsFolder {
      get { return _folderStorageManager.GlobalLayoutsFolder; }
    }

    /// <summary>
    /// Possibly array of folders that contain layouts to load.
    /// </summary>
    public DirectoryInfo[] LayoutsFolders {
      get {
        // Order matters to the layout loader: a project's local layouts folder comes first so it
        // is searched before the global one.
        List<DirectoryInfo> result=new List<DirectoryInfo>();

        WebProject webProject=WebProject;
        // A project that is created but not loaded contributes no folder; the global folder is
        // always present, so the array holds one or two entries.
        if (webProject!=null && webProject.IsLoaded) {
          DirectoryInfo localLayoutsFolder=webProject.Settings.LocalLayoutsFolder;
          if (localLayoutsFolder!=null && localLayoutsFolder.Exists) {
            result.Add(localLayoutsFolder);
          }
        }

        result.Add(GlobalLayoutsFolder);

        return result.ToArray();
      }
    }

    /// <summary>
    /// The colorschemes folder.
    /// </summary>
    public DirectoryInfo ColorSchemesFolder {
      get { return _folderStorageManager.ColorSchemesFolder; }
    }

    /// <summary>
    /// The miscellaneous settings folder. Like settings.xml.
    /// </summary>
    public DirectoryInfo MiscSettingsFolderPath {
      get { return _folderStorageManager.MiscSettingsFolderPath; }
    }

    /// <summary>
    /// The folder at local per-user storage where the
    /// user settings are stored.
    /// </summary>
    public override DirectoryInfo CurrentUserStorageBaseFolderPath {
      get { return _folderStorageManager.CurrentUserStorageBaseFolderPath; }
    }

    /// <summary>
    /// Gets the ProducerClassic.exe.config.external file path
    /// the file location is seleced so the user gets
    /// write access to it by default.
    /// </summary>
    public override FileInfo ExternalConfigurationFilePath {
      get { return _folderStorageManager.ExternalConfigurationFilePath; }
    }
    #endregion

    #region InitializeInstance & ExitInstance
    /// <summary>
    /// Wird beim Start aufgerufen, 
    /// um die Einstellungen und die Plugins zu laden.
    /// </summary>
    protected override void InitializeInstance() {
      FileInfo globalSettings=new FileInfo(
        PathHelper.Combine(MiscSettingsFolderPath.FullName, "settings.xml")
      );
      // Must be read before the XML storages are created, since saving them later can create the
      // file.
      _globalSettingsFilePathExistsOnStartup=globalSettings.Exists;

      // Two modes: in compatibility mode settings live in separate global and per-user XML files;
      // otherwise both properties share one registry storage.
      if (IsWindowsVistaCompatibilityMode) {
        _globalPersistentStorage=new PersistentXmlFilePairStorage() {
          FilePath=globalSettings
        };

        FileInfo userSettings=new FileInfo(
          PathHelper.Combine(MiscSettingsFolderPath.FullName, string.Format("settings-{0}@{1}.xml", Environment.UserName.ToLowerInvariant(), Environment.UserDomainName.ToLowerInvariant()))
        );
        _userPersistentStorage=new PersistentXmlFilePairStorage() {
          FilePath=userSettings
        };
        ((PersistentXmlFilePairStorage)_globalPersistentStorage).Error+=new EventHandler<PersistentPairStorageErrorEventArgs>(globalPersistentStorage_Error);
        ((PersistentXmlFilePairStorage)_userPersistentStorage).Error+=new EventHandler<PersistentPairStorageErrorEventArgs>(userPersistentStorage_Error);

        // From here on, PersistanceHelper writes go to the per-user file, not to the global one.
        PersistanceHelper.Storage=UserPersistentStorage;
      }
      else {
        // When the helper's storage is not a registry storage, both properties end up null.
        PersistentRegistryPairStorage storage=PersistanceHelper.Storage as PersistentRegistryPairStorage;
        if (storage!=null) {
          storage.ApplicationKeyName=string.Format(@"ralvenor software GmbH\{0}", RuntimeBaseConfiguration.ApplicationTitle);
        }
        // Global and user settings are the same object in this mode, so a write through either
        // property is visible through both.
        _globalPersistentStorage=_userPersistentStorage=storage;
      }


      // Init the plugin-manager
      PlugInManager.Initialize();

      //reroute to base
      base.InitializeInstance();
    } //InitializeInstance

    private void globalPersistentStorage_Error(object sender, PersistentPairStorageErrorEventArgs e) {
      doHandlePersistentStorageError(e);
    }

    private void userPersistentStorage_Error(object sender, PersistentPairStorageErrorEventArgs e) {
      doHandlePersistentStorageError(e);
    }

    private static void doHandlePersistentStorageError(PersistentPairStorageErrorEventArgs args) {
      // RetryCount values 0 to 2 retry, for up to three retries, pumping messages so the UI stays
      // responsive; a fourth error rethrows.
      if (args.RetryCount<=2) {
        Application.DoEvents();
        Thread.Sleep(0);
        args.Result=CheckHandleExceptionResult.Retry;
      }
      else {
        args.Result=CheckHandleExceptionResult.Throw;
      }
    }

    private bool _insideResolve;

    private void resolveMacro(string macroName, ref string macroValueToReplaceWith) {
      // Re-entry guard: resolving the path could expand macros again and call back here, which
      // would recurse without end; nested calls leave the value unchanged.
      if (_insideResolve) {
        return;
      }
      _insideResolve=true;
      try {
        switch (macroName) {
          // Only this macro name is handled; any other name keeps the value it was passed with.
          case "CurrentUserStorageBaseFolderPath":
            macroValueToReplaceWith=FolderStorageManager.CurrentUserStorageBaseFolderPath.FullName;
            break;
        }
      }
      finally {
        _insideResolve=false;
      }
    }


    /// <summary>
    /// Wird beim Beenden aufgerufen, 
    /// um die Einstellungen zu speichern
    /// </summary>
    protected override void ExitInstance() {
      // Only the per-user XML storage reached through PersistanceHelper is flushed here; in
      // registry mode nothing is flushed.
      PersistentXmlFilePairStorage st=PersistanceHelper.Storage as PersistentXmlFilePairStorage;
      if (st!=null) {
        st.Flush();
      }

      base.ExitInstance();
    } //ExitInstance
    #endregion

    #region readTextFile
    /// <summary>
    /// Reads the given file and returns it as string.
    /// Additionally replaces $(ThisFolderPathVirtual) with the folder URL
    /// of the file and expands the file path macros.
    /// </summary>
    /// <param name="filePath">Einzulesende file (full Path)</param>
    /// <returns>Read text file</returns>
    private string readTextFile(FileInfo filePath) {
      DirectoryInfo dir=filePath.Directory;
      // A file path at a root has no parent directory; this is turned into an exception before any
      // file access.
      if (dir==null) { throw new NullReferenceException(); }

      string result=UnicodeString.ReadTextFile(filePath);

      string directory=dir.FullName;
      string asFileUrl=ProducerPathHelper.ConvertFilePathToFileUrl(directory);
      // Stripped to no leading and no trailing slash, so placeholders in the file must supply
      // their own separators.
      asFileUrl=PathHelper.SetForwardSlashEnd(
        PathHelper.SetForwardSlashBegin(asFileUrl, false), false
      );
      result=result.Replace("$(ThisFolderPathVirtual)", asFileUrl);


      // Runs after the folder URL substitution, so macros inside the inserted URL are expanded as
      // well.
      result=LogCentral.ExpandFilePathMacros(result);

      return result;
    } //readTextFile
    #endregion

    #region events
    private void webProject_Loaded(object sender, EventArgs e) {
      OnWebProjectLoaded(e);
    }

    private void webProject_Closing(object sender, EventArgs e) {
      OnWebProjectClosing(e);
    }

    private void webProject_Closed(object sender, EventArgs e) {
      OnWebProjectClosed(e);
    }

    protected virtual void OnWebProjectLoaded(EventArgs e) {
    }

    protected virtual void OnWebProjectClosing(EventArgs e) {
    }

    protected virtual void OnWebProjectClosed(EventArgs e) {
    }
    #endregion

    #region GetXXX Folder
    /// <summary>
    /// The returned DirectoryInfo object represents the path
    /// in which this application is installed, something like
    /// "1.0.0.151\RalvenorPublisher64.exe" => "\\NorvoFen Rootfolder"
    /// </summary>
    /// <returns>a DirectoryInfo object representing the installation path</returns>
    public virtual DirectoryInfo GetRootInstallationFolder() {
      Type type=GetType();

      System.Reflection.Assembly assembly=type.Assembly;
      // The parent of the assembly folder: "C:\X\1.0\app.exe" gives "C:\X". Trailing separators
      // are trimmed first so the parent is taken from the real folder and not from an empty last
      // segment.
      string dirName=PathHelper.GetParentPath(Path.GetDirectoryName(assembly.Location).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));

      DirectoryInfo result=new DirectoryInfo(dirName);
      return result;
    }

    /// <summary>
    /// Returns the _Applications folder
    /// </summary>
    /// <returns>a DirectoryInfo object representing the applications folder</returns>
    public virtual DirectoryInfo GetApplicationsFolder() {
      Type type=GetType();

      System.Reflection.Assembly assembly=type.Assembly;
      // Unlike GetRootInstallationFolder this returns the assembly folder itself;
      // "C:\X\1.0\app.exe" gives "C:\X\1.0".
      string dirName=Path.GetDirectoryName(assembly.Location).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

      DirectoryInfo result=new DirectoryInfo(dirName);
      return result;
    }
    #endregion

    #region OnStateChanged
    protected virtual void OnStateChanged(HostStateChangedEventArgs args) {
    }

    #region NotifyStateChanged
    public void NotifyStateChanged(string newState, object userData){
      HostStateChangedEventArgs args=new HostStateChangedEventArgs(newState, userData);
      this.OnStateChanged(args);
    }
    #endregion

    #endregion

    #region ReloadWebProjectOnFolderPathChange
    /// <summary>
    /// Wenn dieser Wert auf false gesetzt wird, wird das Webproject nicht neu geladen, wenn sich der Pfad zum
    /// Projektordner verändert. Normalzustand ist true.
    /// </summary>
    public bool ReloadWebProjectOnFolderPathChange {
      get { return _reloadWebProjectOnFolderPathChange; }
      set { _reloadWebProjectOnFolderPathChange=value; }
    }
    #endregion

    #region IWebItemManagerModel implementation
    public WebProject WebProject {
      get {
        // Created and wired once per host; later project loads reuse this instance and its three
        // event subscriptions.
        if (_webProject==null) {
          _webProject=new WebProject();
          _webProject.Loaded+=new EventHandler(webProject_Loaded);
          _webProject.Closed+=new EventHandler(webProject_Closed);
          _webProject.Closing+=new EventHandler(webProject_Closing);
        }
        return _webProject;
      }
    }

    #region Encodings
    /// <summary>
    /// Encoding to use when writing text files.
    /// </summary>
    public Encoding WrittenTextFileEncoding {
      get {
        // Read from the field, not the property, so asking for the encoding never creates a
        // project.
        WebProject project=_webProject;
        if (project==null || project.IsLoaded==false) {
          // UTF-8 is the default whenever no project is loaded.
          return Encoding.UTF8;
        }
        return project.Settings.WrittenTextFileEncoding;
      }
    }

    /// <summary>
    /// Should we write text files with BOM, if the encoding needs a BOM?
    /// This is useful IIS7 services that might protest against unexpected BOMs.
    /// </summary>
    public bool WriteTextFilesWithBomIfApplicable {
      get {
        WebProject project=_webProject;
        if (project==null || project.IsLoaded==false) {
          // A BOM is written by default when no project is loaded.
          return true;
        }
        return project.Settings.WriteTextFilesWithBomIfApplicable;
      }
    }
    #endregion

    #region LayoutManager
    /// <summary>
    /// Gets the layout manager instance of the host.
    /// </summary>
    public abstract LayoutManager LayoutManager { get; }
    #endregion

    #region ColorSchemeManager support (new since 6.0.6)
    /// <summary>
    /// Gets the <link w="NorvoFen.RuntimeBusinessLogic.Code.Template.ColorSchemes.ColorSchemeManager"/> instance of the host.
    /// </summary>
    public abstract ColorSchemeManager ColorSchemeManager { get; }
    #endregion

    #region LicenseCheckInformer
    /// <summary>
    /// Gets or sets an instance of ILicenseCheckInformer that gets notified
    /// when an online license check is performed.
    /// </summary>
    /// <value>The license check informer.</value>
    public ILicenseCheckInformer LicenseCheckInformer { get; set; }
    #endregion

    #region ExpandCommonUrlParameters
    /// <summary>
    /// Hook method for derived hosts that want to be able to expand URLs like
    /// http://producer.localhost/$(ProjectPath)
    /// </summary>
    /// <param name="url">The url to expand</param>
    /// <returns>the expanded URL</returns>
    public abstract string ExpandCommonUrlParameters(string url);
    #endregion

    #region Manufacture new objects

    /// <summary>
    ///  Manufactures new WebProject instance (for projects that shall
    /// be parsed parallely with the already loaded one in the host)
    /// </summary>
    public WebProject ManufactureNewWebProject() {
      // Unlike the WebProject property, this instance is not wired to the host's load and close
      // events, so it raises no host callbacks.
      WebProject result=new WebProject();
      return result;
    }
    #endregion

    #region WantDisablePlugIns
    /// <summary>
    /// Did the user request to disable all plugins via command line?
    /// This is useful for repairs and when problems with plugins occur.
    /// </summary>
    public bool WantDisablePlugIns {
      get {
        return ProducerCommandLineInfo.Current.WantDisablePlugIns;
      }
    }
    #endregion

    #region IsNonblockingGui
    /// <summary>
    /// When this flag is set in a derived host then Publisher can generate output
    /// in background e.g. when a user spots a token in the text editor.
    /// </summary>
    public bool IsNonblockingGui { get; set; }
    #endregion
    #endregion

    #region WantDisplaySupportOptionsOnForms
    /// <summary>
    /// The projects support contact data can be configured using
    /// enableSupportOptionsOnForms.
    /// </summary>
    /// <remarks>
    /// Enabled by default but can be disabled by the administration in the settings
    /// file of NorvoFen.
    /// </remarks>
    public bool WantDisplaySupportOptionsOnForms { 
      get {
        // A missing or empty appSettings entry falls back to true, so the options are shown unless
        // the setting turns them off.
        bool result=ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["enableSupportOptionsOnForms"], true);
        return result;
      }
    }
    #endregion
  }
}
