using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using NorvoFen.LegacyRuntimeBase.AppHost;
using NorvoFen.LegacyRuntimeBase.Data.VistaDB;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBase.TemporaryFiles;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using Xunit;
using ZetaLongPaths;

namespace NorvoFen.Tests.LegacyRuntimeBase
{
    // The legacy host keeps its values in the process-wide PersistanceHelper.Storage.
    [Collection("PersistanceHelper")]
    public class LegacyRuntimeBaseTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "legacy-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() => Directory.Delete(_folder, true);

        private PersistentXmlFilePairStorage useStorage()
        {
            var storage = new PersistentXmlFilePairStorage { FilePath = Path.Combine(_folder, "user.xml") };
            PersistanceHelper.Storage = storage;
            return storage;
        }

        // As 027's MinimumLegacyHost (through 020) starts the legacy runtime and reads its settings.
        [Fact]
        public void LegacyHostStartsReadsItsSettingsAndFinishesItsWorkOnExit()
        {
            var storage = useStorage();
            storage.PersistValue("HtmlTextExternEditorCommandLine", "editor.exe \"%1\"");
            storage.PersistValue("StartupBehaviour", 99);
            File.WriteAllText(Path.Combine(_folder, "external.config"),
                "<settings><add key=\"UseSqlCaching\" value=\"False\" /><add key=\"proxy\" value=\"none\" /></settings>");

            var host = new MinimalLegacyHost(_folder);
            host.Start();
            Assert.True(host.IsInitialized);
            Assert.Equal("editor.exe \"%1\"", host.HtmlTextExternEditorCommandLine);
            Assert.False(host.RuntimeBaseConfiguration.UseSqlCaching);
            Assert.True(host.UseApplicationLevelCaching);
            Assert.Equal("none", host.RuntimeBaseConfiguration.ReadConfigurationValue("proxy"));
            Assert.Equal(StartupBehaviour.LoadLastProject, host.RuntimeBaseConfiguration.StartupBehaviour);
            Assert.Equal("SQL", TypeDescriptor.GetProperties(host.RuntimeBaseConfiguration)["WantTraceSql"].Category);

            var ran = false;
            host.ThreadPoolManager.QueueWorkItem(p => { System.Threading.Thread.Sleep(100); ran = true; });
            host.Exit();
            Assert.True(ran);
            Assert.Equal("editor.exe \"%1\"", new PersistentXmlFilePairStorage { FilePath = storage.FilePath }.RetrieveValue("HtmlTextExternEditorCommandLine"));
        }

        // As the legacy projects' database classes read and write a VistaDB file.
        [Fact]
        public void VistaDBQuerierAndUpdaterWriteAndReadRows()
        {
            var file = Path.Combine(_folder, "project.vdb4");
            File.WriteAllBytes(file, new byte[0]);
            var querier = new AdoNetVistaDBQuerier();
            querier.Initialize(null, AdoNetVistaDBQuerier.GetVistaDBFilePathConnectionString(file));
            querier.ExecuteNonQuery("CREATE TABLE [Page] ([ID] int IDENTITY (1,1) NOT NULL PRIMARY KEY, [Name] $(text)(100) NULL, [Active] bit NOT NULL)");

            var id = 0;
            using (var updater = querier.CreateUpdater())
            {
                updater.Open(new DataCacheInformation("Page"), "SELECT * FROM [Page] WHERE [ID]=" + id);
                var row = updater.CheckGetOrAddNewRow();
                row["Name"] = DBHelper.WriteField("Start");
                row["Active"] = DBHelper.WriteField(true);
                updater.Update(ref id, "Page");
            }
            Assert.Equal(1, id);

            using (var updater = querier.CreateUpdater())
            {
                updater.Open("SELECT * FROM [Page] WHERE [ID]=" + id);
                updater.CheckGetOrAddNewRow()["Name"] = "Home";
                updater.Update();
                // A second update without a new Open runs on the commands already set.
                updater.Update();
            }

            var table = querier.ExecuteTable("SELECT [ID] FROM [Page] WHERE [Active]=$(true) AND [Name]=@Name",
                querier.CreateParameterCollection(querier.CreateParameter("@Name", "Home")));
            Assert.Single(table.Rows);
            Assert.Equal(new[] { "Page" }, querier.GetTableNames());
            Assert.True(querier.IsIdentityColumn(querier.ConnectionString, "Page", "ID"));

            VistaDBHelper.CloseVistaDB(file);
            Assert.Throws<FileNotFoundException>(() => AdoNetVistaDBQuerier.GetVistaDBFilePathConnectionString(file + ".missing"));
        }

        [Fact]
        public void TemporaryFilesAreMadeAndCleanedOnClear()
        {
            var file = TemporaryFileHelper.CreateFromContentWithExtension("hello", ".txt");
            var inFolder = TemporaryFileInTemporaryFolderHelper.CreateFromContentWithExtension(Encoding.UTF8.GetBytes("x"), "page.html");
            Assert.Equal("hello", File.ReadAllText(file));
            Assert.EndsWith(".txt", file);
            Assert.Equal("page.html", Path.GetFileName(inFolder));

            TemporaryFileManager.Instance.Clear();
            Assert.False(File.Exists(file));
            Assert.False(Directory.Exists(Path.GetDirectoryName(inFolder)));
        }

        // As 020's asset imports pick a free name beside the files already there.
        [Fact]
        public void UniqueDestinationPathCountsUpTheTrailingNumberOrAddsOne()
        {
            File.WriteAllText(Path.Combine(_folder, "Scan007.jpg"), "");
            File.WriteAllText(Path.Combine(_folder, "Scan008.jpg"), "");
            File.WriteAllText(Path.Combine(_folder, "Logo.png"), "");
            var folder = new ZlpDirectoryInfo(_folder);

            Assert.Equal("Scan009.jpg", ProducerFileHelper.GenerateUniqueDstFilePath(new ZlpFileInfo("/x/Scan007.jpg"), folder).Name);
            Assert.Equal("Logo2.png", ProducerFileHelper.GenerateUniqueDstFilePath(new ZlpFileInfo("/x/Logo.png"), folder).Name);
            Assert.Equal("New.png", ProducerFileHelper.GenerateUniqueDstFilePath(new ZlpFileInfo("/x/Logo.png"), folder, "New.png").Name);
        }

        // As 020's rendering makes a page's links absolute and its publishing drops the random parameter again.
        [Fact]
        public void UrlHelpersKeepTheQueryThePercentSignAndQuotedOrImportedLinks()
        {
            Assert.Equal("page.php?a=1", ProducerUrlHelper.RemoveRandom("page.php?rnd=123&a=1"));
            Assert.Equal("/tmp/100%41.html", "/tmp/100%41.html".ConvertFilePathToFileUrl().ConvertFileUrlToFilePath());

            var html = UrlAbsoluter.MakeUrlsAbsolute("<html><head><style>@import url(a.css); @import url(b.css);</style></head>" +
                "<body><div style=\"background:url('img/c.png')\">x</div></body></html>", "http://example.com/");
            Assert.Contains("@import url(http://example.com/a.css); @import url(http://example.com/b.css);", html);
            Assert.Contains("url('http://example.com/img/c.png')", html);
        }

        [Fact]
        public void UsageStatisticsAreWrittenWhenTheProgramFinishes()
        {
            var storage = useStorage();
            var statistics = SeoReleatedStatistics.Instance;
            statistics.NotifyProgrammStarted();
            Assert.True(statistics.IsFirstStart);
            Assert.StartsWith("M-", statistics.UniqueInstallationID);
            statistics.NotifyProgrammFinished();

            var written = new PersistentXmlFilePairStorage { FilePath = storage.FilePath };
            Assert.Equal("2", written.RetrieveValue("StartCount"));
            Assert.Equal("False", written.RetrieveValue("FirstStart"));
            Assert.Equal(RuntimeBaseHost.EntryAssemblyVersion.ToString(), written.RetrieveValue("FirstStartAtVersion"));

            statistics.NotifyProgrammStarted();
            Assert.False(statistics.IsFirstStart);
            Assert.False(statistics.IsFirstStartAtNewVersion);
        }

        // The smallest host, as 020's RuntimeBusinessLogicHost and 027's MinimumLegacyHost derive it.
        private sealed class MinimalLegacyHost : RuntimeBaseHost
        {
            private readonly string _folder;

            public MinimalLegacyHost(string folder)
            {
                _folder = folder;
                SqlCacheManager = new DataCacheManager();
                SqlCacheManager.Initialize(new DataCacheManagerConfiguration());
            }

            public void Start() => InitializeInstance();
            public void Exit() => ExitInstance();

            public override ZlpDirectoryInfo CurrentUserStorageBaseFolderPath => new ZlpDirectoryInfo(_folder);
            public override ZlpFileInfo ExternalConfigurationFilePath => new ZlpFileInfo(Path.Combine(_folder, "external.config"));
            public override IntPtr MainFormHandle => IntPtr.Zero;
            public override string ApplicationLicenseShortName => "NorvoFen";
            public override ZlpDirectoryInfo ApplicationResourcesFolder => new ZlpDirectoryInfo(_folder);
            public override ZlpDirectoryInfo ApplicationPlugInsFolder => new ZlpDirectoryInfo(_folder);
            public override DataCacheManager SqlCacheManager { get; }
            public override bool PauseAllIdleProcessing { get; set; }
            public override void HideSplash() { }
            public override void NotifyAboutException(Exception x, IWin32Window hint) => throw x;
            public override void ShowPdfManual() { }
        }
    }
}
