// The shared small web project of 006's tests: made once per run through 006's own code (the configuration file,
// the database from EmptySqlCe and the Str_ProjectMover_SqlCe_* schema by ProjectMover, pages and articles through
// the managers), then copied into a fresh folder for each test and loaded through the TestHost.
using System;
using System.IO;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Moving;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings;
using ZetaShortPaths;

namespace NorvoFen.Tests.RuntimeBusinessLogic.TestProject
{
    public sealed class TestWebProject : IDisposable
    {
        public const string ConfigurationFileName = "TestProject.zpproject";
        public const string LayoutFolderName = "TestLayout";

        private static readonly Lazy<string> _template = new Lazy<string>(makeTemplate);

        private TestWebProject(string folderPath)
        {
            FolderPath = folderPath;
            Project = Host.ManufactureNewWebProject(false);
            Project.Load(new ZspFileOrDirectoryInfo(folderPath));
        }

        public TestHost Host => TestHost.Instance;

        /// <summary>The loaded project (closed by Dispose).</summary>
        public WebProject Project { get; }

        /// <summary>The project's folder (the configuration file, content\content.sdf), deleted by Dispose.</summary>
        public string FolderPath { get; }

        /// <summary>A fresh copy of the test project in its own temporary folder, loaded.</summary>
        public static TestWebProject Create()
        {
            var folderPath = NewProjectFolderPath();
            CopyFolder(_template.Value, folderPath);
            return new TestWebProject(folderPath);
        }

        /// <summary>A new (not yet existing) folder path below the host's projects folder.</summary>
        public static string NewProjectFolderPath() =>
            Path.Combine(TestHost.Instance.ProjectsFolder.FullName, "Test-" + Guid.NewGuid().ToString("N").Substring(0, 8));

        /// <summary>
        /// Makes an empty project in the folder as 006 does: the configuration file, then content\content.sdf from
        /// EmptySqlCe with the SQL CE schema (ProjectMover in its backup form, from an empty database).
        /// </summary>
        public static void CreateEmptyProject(string folderPath)
        {
            var contentFolderPath = Path.Combine(folderPath, "content");
            Directory.CreateDirectory(contentFolderPath);
            var configFilePath = Path.Combine(folderPath, ConfigurationFileName);
            new WebProjectSettingsConfigurationFile(configFilePath).Store();

            var emptySourcePath = Path.Combine(contentFolderPath, "empty-source.sdf");
            File.WriteAllBytes(emptySourcePath, SqlCeMoveConfiguration.EmptySqlCe);
            var destinationPath = new ProjectMoveDatabaseHelper(configFilePath).MakeSqlCeFilePath();
            using (var mover = new ProjectMover(ProjectMoveDatabaseHelper.MakeSqlCeMoveConfiguration(emptySourcePath, true),
                ProjectMoveDatabaseHelper.MakeSqlCeMoveConfiguration(destinationPath, false), destinationPath, configFilePath))
            {
                mover.Move();
            }
            File.Delete(emptySourcePath);
        }

        private static string makeTemplate()
        {
            var folderPath = NewProjectFolderPath();
            CreateEmptyProject(folderPath);

            var project = TestHost.Instance.ManufactureNewWebProject(false);
            project.Load(new ZspFileOrDirectoryInfo(folderPath));
            try
            {
                addContent(project);
            }
            finally
            {
                project.Close(WaitFinishedInfo.MainGroup, true);
                ((IDisposable)project).Dispose();
            }
            return folderPath;
        }

        /// <summary>
        /// The layout "TestLayout" in the project's layouts folder (the page template "default" with the areas "Content", two
        /// columns, and "Sidebar"); a project folder "/" with the pages "Home" (index) and "About" (its child page "Team");
        /// on "Home" the article "Welcome" in area "Content" (in its container, paragraph and column); the file asset
        /// "readme.txt" in the file category "Files".
        /// </summary>
        private static void addContent(WebProject project)
        {
            AddLayout(project);

            var folder = project.PageManager.FactorNewProjectFolder();
            folder.Name = "Website";
            folder.FolderName = "/";
            folder.Type = PageType.ProjectFolder;
            folder.IsActive = true;
            folder.IsVisible = true;
            folder.Store(StoreInformation.All);

            var home = addPage(folder, "Home", "index", 1);
            var about = addPage(folder, "About", "about", 2);
            addPage(about, "Team", "team", 1);

            var container = new WebContainer(project) { PageID = home.ID, AreaName = "Content", OrderPosition = 1 };
            container.Store(StoreInformation.All);
            var paragraph = new WebParagraph(project) { PageID = home.ID, AreaName = "Content", ContainerID = container.ID, OrderPosition = 1 };
            paragraph.Store(StoreInformation.All);
            var column = new WebParagraphColumn(project)
                { PageID = home.ID, AreaName = "Content", ContainerID = container.ID, ParagraphID = paragraph.ID, OrderPosition = 1 };
            column.Store(StoreInformation.All);
            var article = new WebArticle(home)
            {
                PageID = home.ID, Name = "Welcome", AreaName = "Content", OrderPosition = 1,
                ContainerID = container.ID, ParagraphID = paragraph.ID, ParagraphColumnID = column.ID
            };
            article.Store(StoreInformation.All);

            var assetSourcePath = Path.Combine(Path.GetTempPath(), "readme-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(assetSourcePath, "A file asset of the test project.");
            new WebAssetCategory(project) { Name = "Files", Type = AssetType.File }.Store(StoreInformation.All);
            var asset = new WebFileAsset(project);
            WebFileAssetImportController.PerformFileOperation_Import(asset, new FileInfo(assetSourcePath),
                project.AssetManager.GetFileAssetCategoryBySourceFolderRelative(string.Empty));
            asset.Name = "readme.txt";
            asset.Store(StoreInformation.All);
            File.Delete(assetSourcePath);
        }

        /// <summary>
        /// Copies the layout of the layout tests (Layouts/Data/TestLayout: its page template with the areas "Content", two
        /// columns, and "Sidebar", and the partials that every page script includes first; the program's injected layout
        /// that holds them is not in this repository) into the project's layouts folder and makes it the project's layout
        /// (articles are stored only in a project with a layout).
        /// </summary>
        public static void AddLayout(WebProject project)
        {
            CopyFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RuntimeBusinessLogic", "Layouts", "Data", LayoutFolderName),
                Path.Combine(project.SettingsGeneral.LocalLayoutsFolder.FullName, LayoutFolderName));
            project.SettingsLayout.LayoutFolderName = LayoutFolderName;
            project.SettingsLayout.Store();
        }

        private static WebPage addPage(WebPage parent, string name, string fileName, int orderPosition)
        {
            var page = parent is WebProjectFolder folder ? WebPageManager.FactorNewPage(folder) : WebPageManager.FactorNewPage(parent);
            page.Name = name;
            page.Title = name;
            page.FileName = fileName;
            page.FileType = ".html";
            page.Type = PageType.Page;
            page.IsActive = true;
            page.IsVisible = true;
            page.OrderPosition = orderPosition;
            page.Store(StoreInformation.All);
            return page;
        }

        internal static void CopyFolder(string source, string destination)
        {
            Directory.CreateDirectory(destination);
            foreach (var file in Directory.GetFiles(source)) File.Copy(file, Path.Combine(destination, Path.GetFileName(file)));
            foreach (var folder in Directory.GetDirectories(source)) CopyFolder(folder, Path.Combine(destination, Path.GetFileName(folder)));
        }

        public void Dispose()
        {
            Project.Close(WaitFinishedInfo.MainGroup, true);
            ((IDisposable)Project).Dispose();
            try
            {
                Directory.Delete(FolderPath, true);
            }
            catch (IOException)
            {
                // A file still held open (the database of a project that a test left open) stays in the temporary folder.
            }
        }
    }
}
