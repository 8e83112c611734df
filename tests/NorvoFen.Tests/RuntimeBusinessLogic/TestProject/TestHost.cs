// The tests' host of 006: RuntimeBusinessLogicHost with only what the project jobs need, as 027's MinimumNewHost
// derives its host (no preview server, no layouts); the per-user folders sit in a temporary folder.
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Common.InMemoryCaching;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Persistance;
using NorvoFen.RuntimeBusinessLogic.Preview;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts;

namespace NorvoFen.Tests.RuntimeBusinessLogic.TestProject
{
    public sealed class TestHost : RuntimeBusinessLogicHost, ICachingEnvironment, IPreviewOutputWebServerEnvironment, IGlobalFolderEnvironment,
        IPersistanceEnvironment, IThreadPoolEnvironment
    {
        private static readonly Lazy<TestHost> _instance = new Lazy<TestHost>(() =>
        {
            var host = new TestHost(Path.Combine(Path.GetTempPath(), "NorvoFenTests-" + Guid.NewGuid().ToString("N")));
            host.InitializeInstance();
            // The installation's widgets folder holds a web project (the widgets project that projects look styles up in).
            TestWebProject.CreateEmptyProject(host.WidgetsFolder.FullName);
            return host;
        });

        private DataCacheManager _sqlCacheManager;
        private MemCacheManager _memCacheManager;
        private SystemCache _systemCache;

        private TestHost(string packagingFolderPath)
        {
            PackagingFolderPath = packagingFolderPath;
            Directory.CreateDirectory(packagingFolderPath);

            // The stationary files that ship beside the program (006's Stationary/), in the per-user storage where 006 reads them.
            var shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Stationary");
            foreach (var file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(packagingFolderPath, "Stationary", file.Substring(shipped.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        /// <summary>The started host (started on first use, once per test run).</summary>
        public static TestHost Instance
        {
            get
            {
                var host = _instance.Value;
                // Another test's host may have exited since, finishing the one thread pool: start it again for this host.
                ThreadPoolManager.Instance.SetEnvironment(host);
                ThreadPoolManager.Instance.Start();
                return host;
            }
        }

        /// <summary>The temporary folder that stands for the per-user storage (settings, backups, projects).</summary>
        public string PackagingFolderPath { get; }

        /// <summary>The installation folder is the tests' output folder, where 006's shipped files (Layouts/) land.</summary>
        public override DirectoryInfo GetAlternativeFolderPath(FolderStorageKind kind) =>
            kind == FolderStorageKind.Packaging ? new DirectoryInfo(PackagingFolderPath) :
            kind == FolderStorageKind.RootInstallation ? new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory) : null;

        protected override void InitializeInstance()
        {
            ThreadPoolManager.Instance.SetEnvironment(this);
            ThreadPoolManager.Instance.Start();
            // As 027's MinimumNewHost: the host hands layouts their item editor types (layouts load only so).
            LayoutConfigurationItem.ResolveEditorType += (s, e) => DefaultLayoutEditorTypeResolver.Resolve(e);
            base.InitializeInstance();
        }

        public override string ExpandCommonUrlParameters(string url) => url;
        public override string HighLevelExpandParameters(string url) => url;
        public override void ShellExecute(string url) { }
        public override void NotifyAboutException(Exception x, IWin32Window hint) => throw new Exception("Host notified of an exception.", x);
        public void NotifyAboutException(Exception x) => NotifyAboutException(x, null);
        public void ApplyCulture() { }

        public override LayoutManager LayoutManager => null;
        public override string PreviewWebServerBaseUrl => null;
        public override string PreviewWebServerGetFileUrl => null;
        public override string OutputPreviewWebServerBaseUrl => null;
        public override string PreviewWebServerInlineEditingBaseUrl => null;
        public override IWebProxy GetProxy() => null;
        public override bool PauseAllIdleProcessing { get; set; }

        public override DataCacheManager SqlCacheManager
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

        public MemCacheManager MemCacheManager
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

        public override void ClearSqlCacheManager() => _sqlCacheManager = null;
        public override void ClearAppCacheManager() => AppCacheManager.ClearAll();

        ISystemCache IPersistanceEnvironment.SystemCache => _systemCache ??= new SystemCache(this);

        string IPreviewOutputWebServerEnvironment.InternalPreviewBaseFullAbsoluteUrl => null;
        string IPreviewOutputWebServerEnvironment.ExternalPreviewBaseFullAbsoluteUrl => null;
        string IPreviewOutputWebServerEnvironment.ExternalPreviewBaseFullRootAbsoluteUrl => null;
        string IPreviewOutputWebServerEnvironment.PreviewWebServerGetFileUrl => null;
        string IPreviewOutputWebServerEnvironment.PreviewWebServerInlineEditingBaseUrl => null;
        string IPreviewOutputWebServerEnvironment.ApacheInternalPreviewBaseFullAbsoluteUrl => null;
        string IPreviewOutputWebServerEnvironment.ApacheExternalPreviewBaseFullAbsoluteUrl => null;
    }
}
