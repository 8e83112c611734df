using System.IO;
using System.Linq;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBusinessLogic.ProjectTemplates.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;
using ZetaShortPaths;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Projects
{
    public class WebsiteImportTests
    {
        [Fact]
        public void Website_in_a_local_folder_is_imported_into_a_new_project_from_a_template()
        {
            using (var template = TestWebProject.Create())
            {
                // The project template: the test project with a text widget (one HTML field) that the import fills.
                template.Project.Close(WaitFinishedInfo.MainGroup, true);
                var widgetFolderPath = Path.Combine(template.FolderPath, "widgets", "Text");
                Directory.CreateDirectory(widgetFolderPath);
                File.WriteAllText(Path.Combine(widgetFolderPath, "widget.json"),
                    @"{ ""settings"": { ""uiName"": ""Text"" }, ""fields"": [ { ""type"": ""html-wysiwyg-editor"", ""name"": ""text"" } ] }");

                var siteFolderPath = Path.Combine(template.Host.PackagingFolderPath, "site-" + Path.GetFileName(template.FolderPath));
                Directory.CreateDirectory(siteFolderPath);
                File.WriteAllText(Path.Combine(siteFolderPath, "index.html"),
                    "<html><head><title>Bakery</title></head><body><h1>Fresh bread</h1><p>Every morning.</p><a href=\"contact.html\">Contact</a></body></html>");
                File.WriteAllText(Path.Combine(siteFolderPath, "contact.html"),
                    "<html><head><title>Contact</title></head><body><h1>Contact</h1><p>Call us.</p></body></html>");

                var host = template.Host;
                var result = new WebsiteImportController().ImportAsync(StoreInformation.All, new WebProjectImportInformation
                {
                    SourceUrl = siteFolderPath,
                    WebNameOverride = "Imported bakery",
                    ProjectTemplate = new ProjectTemplate(new DirectoryInfo(template.FolderPath)),
                    Context = host.ManufactureNewWebProject(false).Context,
                    BackupEnvironment = host,
                    HtmlImportModuleDownloader = () => typeof(WebsiteImportController).Assembly.Location,
                    HtmlSpiderModuleDownloader = () => typeof(WebsiteImportController).Assembly.Location,
                    UpgradeModuleDownloader = () => typeof(WebsiteImportController).Assembly.Location,
                }).GetAwaiter().GetResult();

                var project = host.ManufactureNewWebProject(false);
                project.Load(result.ProjectFileOrFolderPath);
                try
                {
                    Assert.Equal(Path.Combine(host.ProjectsFolder.FullName, "imported-bakery"), result.ProjectFileOrFolderPath.FullName.TrimEnd('/'));
                    var pages = project.PageManager.GetAllPagesDeep(PageActiveMode.All, PageDirtyMode.All, StoreInformation.All).ToArray();
                    Assert.DoesNotContain(pages, p => p.Name == "Team");
                    var start = pages.Single(p => p.Title == "Bakery" || p.Name == "Bakery");
                    var text = project.ArticleManager.GetArticles(start).Single().Values["text"] as string;
                    Assert.Contains("Fresh bread", text);
                    // The link to the imported contact page keeps its quotes around the page's object ID.
                    Assert.Contains("href=\"oid://", text);
                    Assert.Contains(pages, p => p.Title == "Contact" || p.Name == "Contact");
                }
                finally
                {
                    project.Close(WaitFinishedInfo.MainGroup, true);
                }
            }
        }
    }
}
