using System;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Windows.Forms;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using Ralvenor.VoyagerLibrary.Data.Caching;
using VistaDB.Provider;
using ZetaLongPaths;

namespace NorvoFen.Tests.LegacyRuntimeBusinessLogic
{
    /// <summary>
    /// A host as 027's MinimumLegacyHost is one: its folders below a temporary folder.
    /// </summary>
    internal sealed class LegacyTestHost : RuntimeBusinessLogicHost
    {
        private readonly ZlpDirectoryInfo _baseFolder;
        private DataCacheManager _sqlCacheManager;
        private LayoutManager _layoutManager;

        public LegacyTestHost(string baseFolder)
        {
            _baseFolder = new ZlpDirectoryInfo(baseFolder);
            InitializeInstance();
            ClearSqlCacheManager();
        }

        public override ZlpDirectoryInfo OverridePackagingBaseFolderPath => _baseFolder;
        public override void ShellExecute(string url) { }
        public override string HighLevelExpandParameters(string url) => url;
        public override LayoutManager LayoutManager => _layoutManager ?? (_layoutManager = new LayoutManager(this));
        public override string PreviewWebServerBaseUrl => "http://127.0.0.1:12345/edit";
        public override string PreviewWebServerGetFileUrl => "http://127.0.0.1:12345/_getlocalfile";
        public override string OutputPreviewWebServerBaseUrl => "http://127.0.0.1:12345/preview";
        public override string PreviewWebServerInlineEditingBaseUrl => "/_inline-editing";
        public override IWebProxy GetProxy() => null;
        public override void ClearSqlCacheManager()
        {
            _sqlCacheManager = new DataCacheManager();
            _sqlCacheManager.Initialize(new DataCacheManagerConfiguration());
        }

        public override void ClearAppCacheManager() { }
        public override string ExpandCommonUrlParameters(string url) => url;
        public override ZlpFileInfo ExternalConfigurationFilePath => new ZlpFileInfo(Path.Combine(_baseFolder.FullName, "external.config"));
        public override IntPtr MainFormHandle => IntPtr.Zero;
        public override string ApplicationLicenseShortName => "legacy";
        public override ZlpDirectoryInfo ApplicationResourcesFolder => _baseFolder;
        public override ZlpDirectoryInfo ApplicationPlugInsFolder => _baseFolder;
        public override DataCacheManager SqlCacheManager => _sqlCacheManager;
        public override void HideSplash() { }
        public override bool PauseAllIdleProcessing { get; set; }
        public override void NotifyAboutException(Exception x, IWin32Window hint) => throw x;
        public override void ShowPdfManual() { }

        /// <summary>
        /// A legacy web project of the database version: the settings file and a VistaDB database
        /// (web\web.vdb4) holding the settings table.
        /// </summary>
        public static string MakeProject(string folder, int databaseVersion)
        {
            Directory.CreateDirectory(Path.Combine(folder, "web"));
            File.WriteAllText(Path.Combine(folder, "Test.zpweb"), "<norvoFen><webProject><configuration version=\"12.0\" /></webProject></norvoFen>");
            var file = Path.Combine(folder, "web", "web.vdb4");
            File.WriteAllBytes(file, new byte[0]);
            using (DbConnection connection = new VistaDBConnection("Data Source=" + file))
            {
                connection.Open();
                run(connection, "CREATE TABLE [Settings] ([ID] int IDENTITY(1,1) PRIMARY KEY, [Name] nvarchar(255) NOT NULL, [Value] ntext NULL, [UserName] nvarchar(255) NULL, [ComputerName] nvarchar(255) NULL)");
                run(connection, "INSERT INTO [Settings] ([Name], [Value]) VALUES ('DatabaseVersion', @Value)", databaseVersion.ToString());
            }
            return folder;
        }

        private static void run(DbConnection connection, string sql, string value = null)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                if (value != null)
                {
                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "@Value";
                    parameter.Value = value;
                    command.Parameters.Add(parameter);
                }
                command.ExecuteNonQuery();
            }
        }
    }
}
