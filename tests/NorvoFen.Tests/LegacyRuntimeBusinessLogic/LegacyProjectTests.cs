using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup.Targets;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV10;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ContentImportExport;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Create;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Import;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Moving;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Inheritance.Helper;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement;
using NorvoFen.Tests.Publishing;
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
    
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UpgradeEverythingRaisesTheDatabaseVersionOfATemporaryCopy(bool withLayoutsFolder)
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var projectFolder = LegacyTestHost.MakeProject(Path.Combine(_folder, "Test"), 193);
            // A project without layouts of its own has no Layouts folder: the upgrade lists it as empty.
            if (!withLayoutsFolder) Directory.Delete(Path.Combine(projectFolder, "Layouts"), true);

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
    
        /// <summary>
        /// Storing pages and articles writes the words of each page and of its articles to the site search index, one row a
        /// page (in the background, after the store). An editor stores them in quick succession: the pool runs the updates
        /// one after another, as they share one keyword store.
        /// </summary>
        [Fact]
        public void StoringPagesAndArticlesWritesOneKeywordRowAPageToTheSearchIndex()
        {
            // An upgrade run earlier in this process (UpgradeController) leaves the dependency checks off, as it does for the
            // rest of the converter's run: this test starts as a fresh program does.
            WebDependencyManager.IsDisabled = false;
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var project = host.ManufactureNewWebProject(false);
            project.Events.CheckOpen.Add((sender, e) => e.Success = true);
            project.Load(new ZlpFileOrDirectoryInfo(LegacyTestHost.MakeProject(Path.Combine(_folder, "Test"), 194)));
            var article = project.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive).Single();

            article.Store(StoreInformation.All);
            var expected = new Dictionary<WebPage, string> { { article.Page, "hello home legacy world" } };
            foreach (var name in new[] { "Apples", "Pears", "Plums" })
            {
                var page = project.PageManager.FactorNewPage();
                page.Name = page.Title = page.FileName = name;
                page.ParentPage = article.Page;
                page.Store(StoreInformation.All);
                foreach (var word in new[] { "ripe", "sweet" })
                {
                    var added = WebProjectCreationController.CreateNewArticle(page, "Standard", project.StyleManager.GetArticleStyleByName("Text"), false);
                    added.Values["Text"] = word + " " + name;
                    added.Store(StoreInformation.All);
                }
                expected[page] = name.ToLowerInvariant() + " ripe sweet";
            }
            host.ThreadPoolManager.WaitForFinished();

            foreach (var page in expected)
            {
                Assert.Equal(1, Convert.ToInt32(project.DataQuerier.ExecuteValue("SELECT COUNT(*) FROM [PageKeyword] WHERE [PageID] = @ID",
                    project.DataQuerier.CreateParameterCollection(project.DataQuerier.CreateParameter("@ID", page.Key.ID)))));
                Assert.Equal(page.Value, string.Join(" ", new RenderedPageKeywordsStorage(project).Read(page.Key).Split(' ').Where(k => k.Length > 0).OrderBy(k => k)));
            }
        }

        /// <summary>
        /// The template upgrade renames the scripting objects' Position to OrderPosition; the position of a style in the
        /// template's script stays.
        /// </summary>
        [Fact]
        public void TemplateScriptUpgradeRenamesPositionButNotAStylesPosition()
        {
            Assert.Equal("<$= item.OrderPosition $><script>el.style.position = 'fixed';</script>",
                TemplateProjectUpgradeHelper.ReplaceScriptSyntax("<$= item.Position $><script>el.style.position = 'fixed';</script>"));
        }

        [Fact]
        public void AssigningTheMetaKeywordsOfAStoredPageReplacesItsKeywordRows()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var project = host.ManufactureNewWebProject(false);
            project.Events.CheckOpen.Add((sender, e) => e.Success = true);
            project.Load(new ZlpFileOrDirectoryInfo(LegacyTestHost.MakeProject(Path.Combine(_folder, "Test"), 194)));
            project.DataQuerier.ExecuteNonQuery("INSERT INTO [PageIndexKeyword] ([IndexKeyword], [PageID]) VALUES ('old', 2)");

            var page = project.PageManager.GetPageByID(2);
            page.MetaKeywords = new[] { "new" };
            page.Store(StoreInformation.All);

            var rows = project.DataQuerier.ExecuteTable("SELECT [IndexKeyword] FROM [PageIndexKeyword] WHERE [PageID] = 2").Rows;
            Assert.Equal(new[] { "new" }, rows.Cast<System.Data.DataRow>().Select(r => Convert.ToString(r[0])));
        }

        [Fact]
        public void CopyingAPageGivesTheCopyItsOwnPermissionsAndLeavesTheSourceItsOwn()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var project = host.ManufactureNewWebProject(false);
            project.Events.CheckOpen.Add((sender, e) => e.Success = true);
            project.Load(new ZlpFileOrDirectoryInfo(LegacyTestHost.MakeProject(Path.Combine(_folder, "Test"), 194)));
            var group = new WebUserGroup(host, project) { Name = "Editors" };
            group.Store(StoreInformation.All);
            new WebPagePermission(project.PageManager.GetPageByID(2)) { UserGroup = group, CanEditPage = true }.Store(StoreInformation.All);

            var copy = project.PageManager.FactorNewPage();
            copy.CopyAndStoreDeepFrom(project.PageManager.GetPageByID(2), project.PageManager.GetProjectFolderByID(1), StoreInformation.All);

            Assert.Single(project.PageManager.GetPageByID(2).Permissions);
            Assert.Single(project.PageManager.GetPageByID(copy.ID).Permissions);
        }

        [Fact]
        public void MovingTheProjectFolderToTheTopLevelStoresIt()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var project = host.ManufactureNewWebProject(false);
            project.Events.CheckOpen.Add((sender, e) => e.Success = true);
            project.Load(new ZlpFileOrDirectoryInfo(LegacyTestHost.MakeProject(Path.Combine(_folder, "Test"), 194)));
            var folder = project.PageManager.GetProjectFolderByID(1);
            folder.Name = "Site";

            ((NorvoFen.LegacyRuntimeBusinessLogic.Hierarchy.IHierarchy)folder).SetAndStoreNewParent(null);

            Assert.Equal("Site", Convert.ToString(project.DataQuerier.ExecuteValue("SELECT [Name] FROM [Page] WHERE [ID] = 1")));
        }

        [Fact]
        public void StoringAGlobalAttributeLoadedFromTheDatabaseKeepsItsFieldStyle()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var project = host.ManufactureNewWebProject(false);
            project.Events.CheckOpen.Add((sender, e) => e.Success = true);
            project.Load(new ZlpFileOrDirectoryInfo(LegacyTestHost.MakeProject(Path.Combine(_folder, "Test"), 194)));
            var attribute = new WebAttribute(project) { Name = "Phone", UIName = "Telephone", Value = "123" };
            // The field style that the attribute's editor shows, stored with it.
            Assert.Equal("Telephone", attribute.FieldStyle.FieldDefinitions[0].DisplayName);
            attribute.Store(StoreInformation.All);
            var stored = Convert.ToString(project.DataQuerier.ExecuteValue("SELECT [DynamicSettings] FROM [Attribute] WHERE [ID] = " + attribute.ID));
            Assert.Contains("StyleXml", stored);

            // Loaded afresh, its value changed and stored again without its field style being read.
            var loaded = project.AttributeManager.GetAttributeByID(attribute.ID);
            loaded.Value = "456";
            loaded.Store(StoreInformation.All);

            Assert.Equal(stored, Convert.ToString(project.DataQuerier.ExecuteValue("SELECT [DynamicSettings] FROM [Attribute] WHERE [ID] = " + attribute.ID)));
        }

        [Fact]
        public void DeletingARootArticleMakesAnUnghostedCopyOnAChildPageARootWithoutAnotherCopy()
        {
            WebDependencyManager.IsDisabled = false;
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var project = host.ManufactureNewWebProject(false);
            project.Events.CheckOpen.Add((sender, e) => e.Success = true);
            project.Load(new ZlpFileOrDirectoryInfo(LegacyTestHost.MakeProject(Path.Combine(_folder, "Test"), 194)));
            var root = project.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive).Single();
            root.UseInheritanceToChildren = true;
            root.Store(StoreInformation.All);
            var child = project.PageManager.FactorNewPage();
            child.Name = child.Title = child.FileName = "Child";
            child.ParentPage = root.Page;
            child.Store(StoreInformation.All);
            host.ThreadPoolManager.WaitForFinished();
            var copy = PageItemInheritanceContentCopier.CopyContent(child, root) ?? project.PageItemManager.GetPageItems(child).Cast<WebPageItem>().Single();
            copy.UseInheritanceFromParent = false;
            copy.Store(StoreInformation.All);
            host.ThreadPoolManager.WaitForFinished();

            root.Delete(StoreInformation.All);
            host.ThreadPoolManager.WaitForFinished();

            var rows = project.DataQuerier.ExecuteTable("SELECT [ID], [InheritedFromPageItemID] FROM [PageItem] WHERE [PageID] = " + child.ID).Rows.Cast<System.Data.DataRow>().ToList();
            var row = Assert.Single(rows);
            Assert.Equal(copy.ID, Convert.ToInt32(row["ID"]));
            Assert.Equal(DBNull.Value, row["InheritedFromPageItemID"]);
        }

        [Fact]
        public void AStyleOfTheProjectOverridesTheWidgetsProjectsStyleOfTheSameNameFromTheMemoryCacheToo()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var project = host.ManufactureNewWebProject(false);
            project.Events.CheckOpen.Add((sender, e) => e.Success = true);
            project.Load(new ZlpFileOrDirectoryInfo(LegacyTestHost.MakeProject(Path.Combine(_folder, "Test"), 194)));
            // Both the project and the widgets project define the text style.
            Assert.Same(project, project.StyleManager.GetArticleStyleByName("Text").WebProject);

            ((NorvoFen.LegacyRuntimeBase.Caching.IActivatableCache)project.StyleManager).IsCacheActive = true;

            Assert.Same(project, project.StyleManager.GetArticleStyleByName("Text").WebProject);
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
    
        /// <summary>
        /// The online part of a backup, from the FTP server that .ci/run starts on 127.0.0.1: each folder that the
        /// widgets' requirements name is downloaded below its own path, so files of one name in two folders are both kept.
        /// </summary>
        [Fact]
        public void OnlineDataBackupKeepsTheFilesOfEachServerFolder()
        {
            var site = Path.Combine(ServerEngineTests.Home, "backup-" + Guid.NewGuid().ToString("N"));
            var locations = new[] { "data/forms", "data/shop" };
            try
            {
                foreach (var location in locations)
                {
                    Directory.CreateDirectory(Path.Combine(site, location));
                    File.WriteAllText(Path.Combine(site, location, "entries.txt"), location);
                }
                var host = new LegacyTestHost(Path.Combine(_folder, "host"));
                File.WriteAllText(Path.Combine(host.WidgetsFolder.FullName, "requirements.xml"), "<requirements><php><writePermissions>" +
                    string.Concat(locations.Select(l => "<writePermission folderPath=\"" + l + "\" />")) + "</writePermissions></php></requirements>");
                // The requirements are read once a process: this host's are read afresh.
                typeof(PhpRequiredCapabilities).GetField("_everRead", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
                var folder = LegacyTestHost.MakeProject(Path.Combine(_folder, "Test"), 194);
                LegacyTestHost.SetSetting(folder, "publishingSettings", "<settings><server id=\"1\" isPrimary=\"true\" visualName=\"FTP\" name=\"127.0.0.1\" port=\"" +
                    ServerEngineTests.FtpPort + "\" username=\"" + ServerEngineTests.User + "\" folder=\"" + site + "\" publishingProtocolType=\"0\" /></settings>");
                var project = host.ManufactureNewWebProject(false);
                project.Events.CheckOpen.Add((sender, e) => e.Success = true);
                project.Load(new ZlpFileOrDirectoryInfo(folder));
                project.SettingsPublishing.PrimaryPublishingServer.Password = ServerEngineTests.Password;

                var downloaded = new DownloadOnlineDataFromServerController(host, project).FetchBackup(_ => Ralvenor.VoyagerLibrary.Common.IO.CancelMode.None);

                foreach (var location in locations)
                    Assert.Equal(location, File.ReadAllText(Path.Combine(downloaded, location, "entries.txt")));
            }
            finally
            {
                if (Directory.Exists(site)) Directory.Delete(site, true);
            }
        }

        /// <summary>
        /// The site search's words: an encoded letter stays in its word; other entities part words.
        /// </summary>
        [Fact]
        public void SearchIndexWordsKeepTheirEncodedLetters()
        {
            Assert.Equal(new[] { "Café", "Müller", "Salt", "pepper" }, PageKeywordsWordTokenizer.Tokenize("<p>Caf&eacute; M&uuml;ller</p><p>Salt&amp;pepper</p>"));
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

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ExportedContentImportsIntoAnotherProject(bool withoutKeywords)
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
            // A file whose page nodes lack the keywords attribute imports too.
            if (withoutKeywords) File.WriteAllText(exported.ExportedFile.FilePath, File.ReadAllText(exported.ExportedFile.FilePath).Replace("metaKeywords=", "x="));
            new ContentImportController(target).Import(new ContentImportInformation { SourceFilePath = exported.ExportedFile.FilePath });

            // The import replaces the target's pages: the article now stands on the newly imported page.
            var articles = target.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive).ToList();
            var imported = Assert.Single(articles, a => a.PageID != 2);
            Assert.Equal("Hello legacy world.", Convert.ToString(imported.Values["Text"]));
            Assert.Equal("Home", imported.Page.Name);
        }

        [Fact]
        public void AnImportedFormGetsAFormCategory()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var project = host.ManufactureNewWebProject(false);
            project.Events.CheckOpen.Add((sender, e) => e.Success = true);
            project.Load(new ZlpFileOrDirectoryInfo(LegacyTestHost.MakeProject(Path.Combine(_folder, "Test"), 194)));
            var file = Path.Combine(_folder, "forms.xml");
            File.WriteAllText(file, "<branch><form name=\"Contact\" categoryName=\"Standard\" /></branch>");

            new ContentImportController(project).Import(new ContentImportInformation { SourceFilePath = file });

            Assert.Equal(NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.AssetType.Form, Assert.Single(project.AssetManager.GetAllFormAssets()).Category.Type);
        }

        [Fact]
        public void AnImportedAttributeWithoutAFieldStyleKeepsItsDefaultOne()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            var project = host.ManufactureNewWebProject(false);
            project.Events.CheckOpen.Add((sender, e) => e.Success = true);
            project.Load(new ZlpFileOrDirectoryInfo(LegacyTestHost.MakeProject(Path.Combine(_folder, "Test"), 194)));
            var file = Path.Combine(_folder, "attributes.xml");
            File.WriteAllText(file, "<branch><attribute name=\"Phone\" uiName=\"Telephone\"><value>123</value></attribute></branch>");

            new ContentImportController(project).Import(new ContentImportInformation { SourceFilePath = file });

            Assert.Equal("123", Assert.Single(project.AttributeManager.GetAttributes()).Value);
        }

        [Fact]
        public void WebsiteImportOfALocalFolderMakesAProjectOfItsPagesAndFiles()
        {
            var host = new LegacyTestHost(Path.Combine(_folder, "host"));
            // The stationary project that new imports start from: a project folder without pages.
            LegacyTestHost.MakeProject(host.FolderStorageManager.StationaryNewImportFolder.FullName, 194, false);
            var site = Directory.CreateDirectory(Path.Combine(_folder, "Site")).FullName;
            const string menu = "<nav><ul><li><a href=\"index.html\">Home</a></li><li><a href=\"about.html\">About us</a></li></ul></nav>";
            File.WriteAllText(Path.Combine(site, "index.html"), "<html><head><title>Start</title><link rel=\"stylesheet\" href=\"site.css\"></head><body>" + menu +
                "<h1>Welcome</h1><p>Read <a href=\"about.html\">about us</a>.</p><img src=\"logo.png\"></body></html>");
            File.WriteAllText(Path.Combine(site, "about.html"), "<html><head><title>About</title><link rel=\"stylesheet\" href=\"site.css\"></head><body>" + menu +
                "<h1>About</h1><p>We make websites.</p></body></html>");
            File.WriteAllText(Path.Combine(site, "site.css"), "h1 { color: red; }");
            using (var logo = new System.Drawing.Bitmap(4, 4)) logo.Save(Path.Combine(site, "logo.png"), System.Drawing.Imaging.ImageFormat.Png);

            var result = new WebsiteImportController(host).Import(new WebProjectImportInformation { SourceUrl = site });

            var project = host.ManufactureNewWebProject(false);
            project.Events.CheckOpen.Add((sender, e) => e.Success = true);
            project.Load(result.ProjectFileOrFolderPath);
            var image = Assert.Single(project.AssetManager.GetAllImageAssets());
            Assert.Single(project.AssetManager.GetAllFileAssets());
            var articles = project.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive).ToList();
            Assert.Equal(new[] { "About us", "Home" }, articles.Select(a => a.Page.Name).OrderBy(n => n));
            // The links of the start page point at the image asset and at the imported about page.
            var home = Convert.ToString(Assert.Single(articles, a => a.Page.Name == "Home").Values["Text"]);
            Assert.Contains(WebHelper.BuildObjectIDString(image), home);
            var about = WebHelper.BuildObjectIDString(Assert.Single(articles, a => a.Page.Name == "About us").Page);
            Assert.Contains(about, home);
            // The link keeps the quotes around the page's object ID.
            Assert.Contains("href=\"" + about + "\"", home);
            Assert.DoesNotContain("logo.png", home);
            Assert.Contains("We make websites.", File.ReadAllText(Path.Combine(result.ProjectFileOrFolderPath.FullName, "Output", "about.html")));
            // The built start page links the image in the media folder, the path's slashes kept.
            Assert.Contains("src=\"media/images/logo.png\"", File.ReadAllText(Path.Combine(result.ProjectFileOrFolderPath.FullName, "Output", "index.html")));
        }
    }
}
