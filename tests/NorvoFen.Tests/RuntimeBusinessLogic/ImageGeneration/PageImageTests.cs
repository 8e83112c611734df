using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Webbing.ImageGeneration;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.ImageGeneration
{
    public class PageImageTests
    {
        /// <summary>
        /// The screenshot engine (a browser program) does not run here: its client library is a stand-in that takes no
        /// picture, so the controller's path ends in its "no picture" branch, which must not leave an older picture behind.
        /// </summary>
        [Fact]
        public async Task PageImageWithoutAScreenshotEngineLeavesNoStalePicture()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var page = project.PageManager.GetAllProjectFolders().First().ChildPages.Cast<WebPage>().First();
            var stalePicturePath = Path.Combine(project.SettingsGeneral.TempFolder.FullName, "print.png");
            Directory.CreateDirectory(Path.GetDirectoryName(stalePicturePath));
            File.WriteAllText(stalePicturePath, "older picture");

            var result = await new WebPageImageGenerationController(new RenderEngineContext { WebProject = project }).PrintAsync(
                new WebPageImageGenerationInformation { PageIDToPrint = page.ID, BrowserWindowSize = new Size(1024, 768) });

            Assert.Equal(stalePicturePath, result.ImageFilePath.FullName);
            Assert.False(File.Exists(stalePicturePath));
        }
    }
}
