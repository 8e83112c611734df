using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup.Targets;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ContentImportExport;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Moving;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using ZetaLongPaths;
using Xunit;

namespace NorvoFen.Tests.LegacyRuntimeBusinessLogic
{
    public class LegacyProjectTests
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "legacy-rbl-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void LegacyProjectOpensAndCloses()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var projectFolder = LegacyTestHost.MakeProject(Path.Combine(_folder, "Test"), 180);

            var project = host.ManufactureNewWebProject(false);
            project.Events.CheckOpen.Add((sender, e) => e.Success = true);
            project.Load(new ZlpFileOrDirectoryInfo(projectFolder));

            Assert.True(project.IsLoaded);
            Assert.Equal("180", Convert.ToString(project.SettingsDynamic["DatabaseVersion"]));

            project.Close();
            Assert.False(project.IsLoaded);
        }
    
        [Fact]
        public void UpgradeEverythingRaisesTheDatabaseVersionOfATemporaryCopy()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var projectFolder = LegacyTestHost.MakeProject(Path.Combine(_folder, "Test"), 193);

            var project = host.ManufactureNewWebProject(false);
            project.Events.CheckOpen.Add((sender, e) => e.Success = true);
            project.Load(new ZlpFileOrDirectoryInfo(projectFolder));
            var result = UpgradeController.UpgradeEverything(new UpgradeInformation { Host = host, WebProject = project, TotalSteps = 8 });

            Assert.False(result.HasErrors, string.Join("\n", result.ErrorsAndWarnings));
            Assert.NotEqual(projectFolder, result.TemporaryFolderPath);
            var upgraded = host.ManufactureNewWebProject(false);
            upgraded.Events.CheckOpen.Add((sender, e) => e.Success = true);
            upgraded.Load(new ZlpFileOrDirectoryInfo(result.TemporaryFolderPath));
            Assert.Equal("194", Convert.ToString(upgraded.SettingsDynamic["DatabaseVersion"]));
        }
    
        [Fact]
        public void BackupWritesAZipOfTheProject()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var project = host.ManufactureNewWebProject(false);
            project.Events.CheckOpen.Add((sender, e) => e.Success = true);
            project.Load(new ZlpFileOrDirectoryInfo(LegacyTestHost.MakeProject(Path.Combine(_folder, "Test"), 194)));
            var destination = Directory.CreateDirectory(Path.Combine(_folder, "Backups")).FullName;

            var zipFilePath = new CoreBackupController(project, host, host, new ZipFileBackupTargetWriter(project, host)).CreateBackup(
                new CoreBackupInformation { BackupDestinationFolderPath = new ZlpDirectoryInfo(destination), CopyWholeProjectRootTree = true, IncludeTemplates = true });

            using (var zip = ZipFile.OpenRead(zipFilePath))
            {
                var entries = zip.Entries.Select(e => e.FullName.Replace('\\', '/')).ToList();
                Assert.Contains(entries, e => e.EndsWith("web/web.vdb4"));
                Assert.Contains(entries, e => e.EndsWith("Test.zpweb"));
            }
        }
    
        [Fact]
        public void ProjectMoverCopiesTheDatabaseIntoANewVistaDBFile()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var project = host.ManufactureNewWebProject(false);
            project.Events.CheckOpen.Add((sender, e) => e.Success = true);
            project.Load(new ZlpFileOrDirectoryInfo(LegacyTestHost.MakeProject(Path.Combine(_folder, "Test"), 194)));

            var copy = new BackupDatabaseToAndFromVistaDBController(WebDatabaseType.VistaDB, project.DatabaseInformation.ConnectionString).DoBackup(null);

            var moved = ProjectMoveDatabaseHelper.MakeVistaDBMoveConfiguration(copy).DataQuerier;
            Assert.Equal("Hello", Convert.ToString(moved.ExecuteValue("SELECT [Name] FROM [PageItem] WHERE [ID] = 1")));
            Assert.Equal(2, Convert.ToInt32(moved.ExecuteValue("SELECT COUNT(*) FROM [CalculatedPageView]")));
        }

        [Fact]
        public void ExportedContentImportsIntoAnotherProject()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var source = host.ManufactureNewWebProject(false);
            source.Events.CheckOpen.Add((sender, e) => e.Success = true);
            source.Load(new ZlpFileOrDirectoryInfo(LegacyTestHost.MakeProject(Path.Combine(_folder, "Source"), 194)));
            var target = host.ManufactureNewWebProject(false);
            target.Events.CheckOpen.Add((sender, e) => e.Success = true);
            target.Load(new ZlpFileOrDirectoryInfo(LegacyTestHost.MakeProject(Path.Combine(_folder, "Target"), 194)));

            var exported = new ContentExportController(source).Export(new ContentExportInformation
                { DestinationFolderPath = Directory.CreateDirectory(Path.Combine(_folder, "Export")).FullName, Name = "Content" });
            new ContentImportController(target).Import(new ContentImportInformation { SourceFilePath = exported.ExportedFile.FilePath });

            // The import replaces the target's pages: the article now stands on the newly imported page.
            var articles = target.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive).ToList();
            var imported = Assert.Single(articles, a => a.PageID != 2);
            Assert.Equal("Hello legacy world.", Convert.ToString(imported.Values["Text"]));
            Assert.Equal("Home", imported.Page.Name);
        }
    }
}
