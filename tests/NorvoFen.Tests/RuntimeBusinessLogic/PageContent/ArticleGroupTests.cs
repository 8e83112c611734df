using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.ExportImport;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Grouping.Reading;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.PageContent
{
    public class ArticleGroupTests
    {
        [Fact]
        public void Widget_group_is_exported_to_the_projects_folder_read_back_and_imported_on_another_page()
        {
            using (var test = TestWebProject.Create())
            {
                var project = test.Project;
                var pages = project.PageManager.GetAllProjectFolders().Single().ChildPages.Cast<WebPage>().ToArray();
                var welcome = project.ArticleManager.GetArticles(pages[0]).Single();

                var exported = ArticleGroupExporter.Export(new ArticleGroupExportInformation
                {
                    Project = project, PageID = pages[0].ID, ArticleIDs = new[] { welcome.ID }, Name = "welcome-group", Scope = FolderScope.Project
                });
                Assert.True(File.Exists(Path.Combine(exported.SavedAsFolderPath, "content.xml")));
                Assert.StartsWith(project.SettingsGeneral.LocalArticleGroupsFolder.FullName, exported.SavedAsFolderPath);

                var group = new ScopedArticleGroupsReadController(project.Context.GetFolderScopeSearchContext(project))
                    .ReadAllArticleGroups(false, false, false, false).AllArticleGroups.Single(g => g.ArticleGroup.Name == "welcome-group").ArticleGroup;
                ArticleGroupImporter.Import(new ArticleGroupImportInformation { ArticleGroup = group.ReplacePlaceholders(pages[1]), Project = project, Page = pages[1], AreaName = "Content" });

                var imported = project.ArticleManager.GetArticles(pages[1]).Single();
                Assert.Equal("Welcome", imported.Name);
                Assert.NotEqual(welcome.ID, imported.ID);
                Assert.Equal(pages[1].ID, imported.Container.PageID);
            }
        }
    }
}
