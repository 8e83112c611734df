using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;
using ZetaShortPaths;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Projects
{
    public class WebProjectOpenCloseTests
    {
        [Fact]
        public void Project_is_opened_read_closed_and_reopened()
        {
            using (var test = TestWebProject.Create())
            {
                var project = test.Project;
                Assert.True(project.IsLoaded);
                var folder = project.PageManager.GetAllProjectFolders().Single();
                Assert.Equal(new[] { "Home", "About" }, folder.ChildPages.Cast<NorvoFen.RuntimeBusinessLogic.Webbing.Pages.WebPage>().Select(p => p.Name));


                var home = project.PageManager.GetPageByID(folder.ChildPages.Cast<NorvoFen.RuntimeBusinessLogic.Webbing.Pages.WebPage>().First().ID);
                Assert.Equal("Welcome", project.ArticleManager.GetArticles(home).Single().Name);
                Assert.Equal("readme.txt", project.AssetManager.GetAllFileAssets().Single().Name);

                project.FullyCloseWebProject();
                Assert.False(project.IsLoaded);

                project.ReopenWebProject(test.FolderPath);
                Assert.True(project.IsLoaded);
                Assert.Equal("Team", project.PageManager.GetAllProjectFolders().Single().ChildPages.Cast<NorvoFen.RuntimeBusinessLogic.Webbing.Pages.WebPage>()
                    .Single(p => p.Name == "About").ChildPages.Cast<NorvoFen.RuntimeBusinessLogic.Webbing.Pages.WebPage>().Single().Name);
            }
        }

        [Fact]
        public void Folder_check_tells_a_project_folder_and_its_configuration_file_from_another_folder()
        {
            using (var test = TestWebProject.Create())
            {
                var helper = new WebProjectHelper();
                Assert.True(helper.IsValidWebPath(new ZspFileOrDirectoryInfo(test.FolderPath)));
                Assert.True(helper.IsValidWebPath(new ZspFileOrDirectoryInfo(Path.Combine(test.FolderPath, TestWebProject.ConfigurationFileName))));
                Assert.False(helper.IsValidWebPath(new ZspFileOrDirectoryInfo(test.Host.BackupFolder.FullName)));
            }
        }
    }
}
