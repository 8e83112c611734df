using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.Editing;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Symlinks.Helper;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.PageContent
{
    public class ContainerTests
    {
        [Fact]
        public void Linked_container_gets_its_page_into_its_paragraphs_and_its_target_passes_its_editing_mode_on()
        {
            using (var test = TestWebProject.Create())
            {
                var project = test.Project;
                var pages = project.PageManager.GetAllProjectFolders().Single().ChildPages.Cast<WebPage>().ToArray();
                var home = pages[0];
                var about = pages[1];
                var target = project.ArticleManager.GetArticles(home).Single().Container;

                // A link to Home's container on About: its copied paragraphs belong to About.
                var link = new WebContainer(project);
                ContainerCloneController.CopyAndStoreDeepIncludingAssets(link, target, about, "Content", StoreInformation.All, true);
                Assert.True(link.IsSymlink);
                Assert.Equal(target.ID, link.TargetContainerID);
                Assert.True(new ContainerSymlinkTargetChecker().DoesContainSymlinkTargetContainers(new[] { target }));
                var linkParagraph = project.ContainerManager.GetContainerByID(link.ID).Paragraphs.Cast<WebParagraph>().Single();
                Assert.Equal(about.ID, linkParagraph.PageID);

                // Storing the target passes its editing mode on to the link and to the link's paragraph.
                target = project.ContainerManager.GetContainerByID(target.ID);
                target.EditingMode = EditingMode.TemporaryExisting;
                target.Store(StoreInformation.All);
                Assert.Equal(EditingMode.TemporaryExisting, project.ContainerManager.GetContainerByID(link.ID).EditingMode);
                Assert.Equal(EditingMode.TemporaryExisting,
                    project.ContainerManager.GetContainerByID(link.ID).Paragraphs.Cast<WebParagraph>().Single().EditingMode);
            }
        }
    }
}
