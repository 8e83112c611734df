using System;
using System.Diagnostics;
using System.IO;
using Ralvenor.VoyagerLibrary.Common.InMemoryCaching;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using ZetaLongPaths;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using NorvoFen.RuntimeApp.AppHost;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Preview;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Upgrading.MainConverter.Upgrading.Main;
using NorvoFen.Upgrading.NewConverterRuntime.Common;
using NorvoFen.Upgrading.MainConverter.App;

namespace NorvoFen.Upgrading.MainConverter.Upgrading.New
{
  /// <summary>
  /// Provides the smallest runtime host the converters need outside the main application. Folder
  /// lookups, caching, backup, web, preview and licensing requests all come through this one
  /// object. Preview URLs and the current web project are always null. The cache managers are
  /// created on first use. Licensing reports a producer host with upgrades enabled, and it stores
  /// license values in user or global storage depending on the value's name. Initialize must be
  /// called before use, so that the base setup, logging configuration and editor type hook are in
  /// place.
  /// </summary>
  internal sealed class MinimumNewHost : RuntimeAppBaseHost, ICachingEnvironment, IPreviewOutputWebServerEnvironment, IWebEnvironment, IBackupEnvironment, ILicensingAppHostConnector
  {
    private readonly string _rootInstallationFolderPath;
    private readonly string _alternativePackagingBaseFolderPath;
    private MemCacheManager _memCacheManager;
    private DataCacheManager _sqlCacheManager;

    public MinimumNewHost(string rootInstallationFolderPath, string alternativePackagingBaseFolderPath) {
      _rootInstallationFolderPath = rootInstallationFolderPath;
      _alternativePackagingBaseFolderPath = alternativePackagingBaseFolderPath;
    }

    public override string ExpandCommonUrlParameters(string url) {
      return LogCentral.ExpandFilePathMacros(url);
    }

    public override DirectoryInfo GetAlternativeFolderPath(FolderStorageKind kind) {
      switch (kind) {
        case FolderStorageKind.PackagingBase:
          // Example: if the alternative path is missing or does not exist, packaging comes from
          // "<exe folder>\PackagingV125" instead.
          if (!ZlpSafeFileOperations.SafeDirectoryExists(_alternativePackagingBaseFolderPath))
            return new DirectoryInfo(FolderStorageHelper.NewPackagingBaseFolderPath.FullName);
          return new DirectoryInfo(_alternativePackagingBaseFolderPath);
        case FolderStorageKind.ResourceBase:
          // Without one (a run on its own, or 026's), 006's FolderStorageManager takes the exe's folder.
          return _rootInstallationFolderPath == null ? null : new DirectoryInfo(_rootInstallationFolderPath);
        default:
          // Only the packaging and resource bases have alternatives here; asking for any other
          // kind throws.
          throw new ArgumentOutOfRangeException("kind");
      }
    }

    public override string HighLevelExpandParameters(string url) {
      return ExpandCommonUrlParameters(url);
    }

    public override void NotifyAboutException(Exception x) {
      // Exceptions are passed on to the converter application's single MainHost.
      MainHost.Instance.NotifyAboutException(x);
    }

    public override void ShellExecute(string url) {
      Process.Start(url);
    }

    WebProject IWebEnvironment.Project {
      get { return null; }
    }

    string IPreviewOutputWebServerEnvironment.InternalPreviewBaseFullAbsoluteUrl {
      get { return null; }
    }

    string IPreviewOutputWebServerEnvironment.ExternalPreviewBaseFullAbsoluteUrl {
      get { return null; }
    }

    string IPreviewOutputWebServerEnvironment.PreviewWebServerGetFileUrl {
      get { return null; }
    }

    string IPreviewOutputWebServerEnvironment.PreviewWebServerInlineEditingBaseUrl {
      get { return null; }
    }

    string IPreviewOutputWebServerEnvironment.ExternalPreviewBaseFullRootAbsoluteUrl {
      get { return null; }
    }

    string IPreviewOutputWebServerEnvironment.ApacheInternalPreviewBaseFullAbsoluteUrl {
      get { return null; }
    }

    string IPreviewOutputWebServerEnvironment.ApacheExternalPreviewBaseFullAbsoluteUrl {
      get { return null; }
    }

    DataCacheManager ICachingEnvironment.SqlCacheManager {
      get {
        // Created and initialized with a default configuration on first access, then reused for
        // later calls.
        if (_sqlCacheManager == null) {
          _sqlCacheManager = new DataCacheManager();
          _sqlCacheManager.Initialize(new DataCacheManagerConfiguration());
        }
        return _sqlCacheManager;
      }
    }

    MemCacheManager ICachingEnvironment.MemCacheManager {
      get {
        // Same lazy pattern as the SQL cache: one default-configured instance per host.
        if (_memCacheManager == null) {
          _memCacheManager = new MemCacheManager();
          _memCacheManager.Initialize(new MemCacheManagerConfiguration());
        }
        return _memCacheManager;
      }
    }

    FolderStorageManager IBackupEnvironment.FolderStorageManager {
      // Forwards to the IGlobalFolderEnvironment implementation, so backup and global folder
      // lookups share one manager.
      get { return ((IGlobalFolderEnvironment)this).FolderStorageManager; }
    }

    bool IBackupEnvironment.ReloadWebProjectOnFolderPathChange { get; set; }

    /// <summary>
    /// Connects the shared thread pool to this host before starting it.
    /// </summary>
    protected override void InitializeThreadPool() {
      ThreadPoolManager.Instance.SetEnvironment(this);
      ThreadPoolManager.Instance.Start();
    }

    public void Initialize() {
      InitializeInstance();
    }

    protected override void InitializeInstance() {
      // Base initialization runs first. The handlers are then attached, so logging looks for
      // "<entry assembly path>.logging.config", and layout editor types resolve to plain strings.
      base.InitializeInstance();
      LogCentral.FindConfigurationFilePath += (o) => EntryAssemblyLocation + ".logging.config";
      LayoutConfigurationItem.ResolveEditorType += (s, e) => EditorTypeResolver.DoResolve(e);
    }

    protected override void InitializeLicensing() {
      LicenseManager.Instance.Initialize(this);
      LicenseManager.Instance.RestoreLicenseFromPersistentStorage();
    }

    public static string EntryAssemblyLocation {
      get {
        // GetEntryAssembly can return null, for example when managed code is hosted by unmanaged
        // code, so the executing assembly is used instead.
        var ass = System.Reflection.Assembly.GetEntryAssembly() ?? System.Reflection.Assembly.GetExecutingAssembly();
        return ass.Location;
      }
    }

    AppHostKind ILicensingAppHostConnector.GetCurrentAppHostKind() {
      return AppHostKind.Producer;
    }

    int ILicensingAppHostConnector.GetCurrentFeatureValue(FeatureTypes featureType) {
      switch (featureType) {
        case FeatureTypes.UpgradesEnabled:
          // Only this feature is known; any other feature throws.
          return 1;
        default:
          throw new Exception(string.Format("Unbekanntes Feature '{0}'.", featureType));
      }
    }

    object ILicensingAppHostConnector.RestoreLicenseValue(string name) {
      return PersistanceHelper.RestoreValue(decideStorage(name), name);
    }

    void ILicensingAppHostConnector.StoreLicenseValue(string name, object value) {
      PersistanceHelper.SaveValue(decideStorage(name), name, value);
    }

    void ILicensingAppHostConnector.TerminateApplicationImmediately() {
      // The flag is set before the Windows Forms exit, so the base host can tell a forced exit
      // from a normal one.
      ForcedApplicationExit = true;
      System.Windows.Forms.Application.Exit();
    }

    /// <summary>
    /// Example: a name containing "activation", such as "ProductActivation", is kept in per-user
    /// storage; every other name goes to global storage.
    /// </summary>
    private IPersistentPairStorage decideStorage(string name) {
      if (name.ContainsNoCase("activation"))
        return UserPersistentStorage;
      else
        return GlobalPersistentStorage;
    }

    object ILicensingAppHostConnector.RestorePreviousLicenseValue(string name) {
      // There is no earlier license store to read from, so this always returns null.
      return null;
    }

  }
}
