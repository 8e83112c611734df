using System;
using System.IO;
using Ralvenor.VoyagerLibrary.Common.InMemoryCaching;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.LicensingV12;
using NorvoFen.LicensingV125;
using NorvoFen.RuntimeApp.AppHost;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Preview;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.Tests.RuntimeApp
{
    /// <summary>
    /// A host derived from 009's base host as 027's MinimumNewHost is: packaging and installation folder below a
    /// temporary folder, caches made on first use, licensing through 022's manager (an unlicensed, freeware run).
    /// </summary>
    internal sealed class RuntimeAppTestHost : RuntimeAppBaseHost, ICachingEnvironment, IPreviewOutputWebServerEnvironment, IWebEnvironment, IBackupEnvironment, ILicensingAppHostConnector
    {
        private readonly string _baseFolder;
        private MemCacheManager _memCacheManager;
        private DataCacheManager _sqlCacheManager;

        public RuntimeAppTestHost(string baseFolder)
        {
            _baseFolder = Directory.CreateDirectory(baseFolder).FullName;
        }

        public void Start() => InitializeInstance();

        public void Exit() => ExitInstance();

        public override string ExpandCommonUrlParameters(string url) => url;

        public override DirectoryInfo GetAlternativeFolderPath(FolderStorageKind kind) => new DirectoryInfo(_baseFolder);

        public override string HighLevelExpandParameters(string url) => url;

        public override void NotifyAboutException(Exception x) => throw x;

        public override void ShellExecute(string url) { }

        protected override void InitializeThreadPool()
        {
            ThreadPoolManager.Instance.SetEnvironment(this);
            ThreadPoolManager.Instance.Start();
        }

        protected override void InitializeLicensing()
        {
            LicenseManager.Instance.Initialize(this);
            LicenseManager.Instance.RestoreLicenseFromPersistentStorage();
        }

        WebProject IWebEnvironment.Project => null;
        string IPreviewOutputWebServerEnvironment.InternalPreviewBaseFullAbsoluteUrl => null;
        string IPreviewOutputWebServerEnvironment.ExternalPreviewBaseFullAbsoluteUrl => null;
        string IPreviewOutputWebServerEnvironment.PreviewWebServerGetFileUrl => null;
        string IPreviewOutputWebServerEnvironment.PreviewWebServerInlineEditingBaseUrl => null;
        string IPreviewOutputWebServerEnvironment.ExternalPreviewBaseFullRootAbsoluteUrl => null;
        string IPreviewOutputWebServerEnvironment.ApacheInternalPreviewBaseFullAbsoluteUrl => null;
        string IPreviewOutputWebServerEnvironment.ApacheExternalPreviewBaseFullAbsoluteUrl => null;

        DataCacheManager ICachingEnvironment.SqlCacheManager
        {
            get
            {
                if (_sqlCacheManager == null)
                {
                    _sqlCacheManager = new DataCacheManager();
                    _sqlCacheManager.Initialize(new DataCacheManagerConfiguration());
                }
                return _sqlCacheManager;
            }
        }

        MemCacheManager ICachingEnvironment.MemCacheManager
        {
            get
            {
                if (_memCacheManager == null)
                {
                    _memCacheManager = new MemCacheManager();
                    _memCacheManager.Initialize(new MemCacheManagerConfiguration());
                }
                return _memCacheManager;
            }
        }

        FolderStorageManager IBackupEnvironment.FolderStorageManager => ((IGlobalFolderEnvironment)this).FolderStorageManager;

        bool IBackupEnvironment.ReloadWebProjectOnFolderPathChange { get; set; }

        AppHostKind ILicensingAppHostConnector.GetCurrentAppHostKind() => AppHostKind.Producer;

        int ILicensingAppHostConnector.GetCurrentFeatureValue(FeatureTypes featureType) =>
            featureType == FeatureTypes.UpgradesEnabled ? 1 : throw new Exception($"Unbekanntes Feature '{featureType}'.");

        object ILicensingAppHostConnector.RestoreLicenseValue(string name) => PersistanceHelper.RestoreValue(GlobalPersistentStorage, name);

        void ILicensingAppHostConnector.StoreLicenseValue(string name, object value) => PersistanceHelper.SaveValue(GlobalPersistentStorage, name, value);

        object ILicensingAppHostConnector.RestorePreviousLicenseValue(string name) => null;

        void ILicensingAppHostConnector.TerminateApplicationImmediately() => ForcedApplicationExit = true;
    }
}
