using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.FaviconsEtAl;
using NorvoFen.RuntimeBusinessLogic.Webbing.OpenGraph;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.OpenGraph
{
    public class OpenGraphAndFaviconTests
    {
        [Fact]
        public void OpenGraphValuesOfProjectAndPageAreStoredAndInherited()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var helper = new OpenGraphHelper(project);
            var folder = project.PageManager.GetAllProjectFolders().First();
            var page = folder.ChildPages.Cast<WebPage>().First();

            helper.SetValues(new OpenGraphValuesModel { Title = "Bakery", Description = "Fresh bread", ImageOid = "logo" });
            helper.SetValues(new OpenGraphValuesModel { Title = "Opening hours", Description = "", ImageOid = "shop-front" }, folder);

            var global = new OpenGraphHelper(project).GetValues();
            Assert.Equal("Bakery", global.Title);
            Assert.Equal("Fresh bread", global.Description);
            Assert.Equal("logo", global.ImageOid);

            var ofPage = helper.GetValues(page);
            Assert.Equal("Opening hours", ofPage.Title);
            Assert.Equal("shop-front", ofPage.ImageOid);
            Assert.False(ofPage.OwnsImage);
            Assert.True(helper.GetValues(folder).OwnsImage);
        }

        [Fact]
        public void LargeFaviconSourceIsScaledIntoTheProject()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var sourceFilePath = Path.Combine(testProject.FolderPath, "big-icon.png");
            using (var bitmap = new Bitmap(2048, 1024))
            {
                bitmap.Save(sourceFilePath, ImageFormat.Png);
            }

            var helper = new FaviconsEtAlHelper(project);
            helper.ImportSourceImage(sourceFilePath);

            var imported = helper.GetSourceImageFilePath();
            Assert.Equal("favicon.png", Path.GetFileName(imported));
            using (var image = Image.FromFile(imported))
            {
                Assert.Equal(new Size(1024, 512), image.Size);
            }
        }
    }
}
