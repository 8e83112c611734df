using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Controllers;
using NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Controllers.Deserializing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Controllers.Serializing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Recycler.Models;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Recycler
{
    public class RecycleBinTests
    {
        [Fact]
        public void DeletedPageIsListedAndRestoredWithItsArticles()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var folder = project.PageManager.GetAllProjectFolders().First();
            var page = folder.ChildPages.Cast<WebPage>().First();
            var pageName = page.Name;
            var articleCount = project.PageManager.GetArticles(page, PageActiveMode.All).Count();

            new RecyclerItemDeletionNotifier(project).NotifyAboutToDelete(page, true);
            page.Delete(StoreInformation.All);
            Assert.DoesNotContain(folder.ChildPages.Cast<WebPage>(), p => p.Name == pageName);

            var deleted = new RecyclerController(project).GetDeletedItems(true).Single();
            Assert.Equal(DeletedItemType.Page, deleted.Type);

            var restored = new RecyclerItemDeserializationController(project).ImportPage(deleted, folder);
            Assert.Equal(pageName, restored!.Name);
            Assert.Contains(project.PageManager.GetAllProjectFolders().First().ChildPages.Cast<WebPage>(), p => p.Name == pageName);
            Assert.Equal(articleCount, project.PageManager.GetArticles(restored, PageActiveMode.All).Count());
        }
    }
}
