using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images.Usages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.Tests.RuntimeBusinessLogic.Rendering;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Assets
{
    public class AssetUsageTests
    {
        /// <summary>
        /// The usage queries read the page's image and field columns beside the article's: an article whose text
        /// links an image and the file asset is found as the one place that uses each.
        /// </summary>
        [Fact]
        public void AnArticleThatLinksAnImageAndAFileIsTheirUsage()
        {
            using var test = TestWebProject.Create();
            var project = test.Project;
            var imageFilePath = Path.Combine(test.FolderPath, "logo.png");
            using (var bitmap = new Bitmap(8, 8)) bitmap.Save(imageFilePath, ImageFormat.Png);
            var image = new WebImageAsset(project) { Category = project.AssetManager.GetImageAssetAutoImportedCategory(StoreInformation.All) };
            WebImageAssetImportController.SafeImport(StoreInformation.All, image, new FileInfo(imageFilePath), "logo.png", new WebImageImportFormat(), true, null);
            var file = project.AssetManager.GetFileAssetByID(project.AssetManager.GetAllFileAssetIDs().Single());
            var welcome = project.ArticleManager.GetArticles(BuildTests.PageNamed(project, "Home")).Single();
            welcome.Values["Text"] = $"<img src=\"{WebHelper.BuildObjectIDString(image)}\"><a href=\"{WebHelper.BuildObjectIDString(file)}\">Read me</a>";
            welcome.Store(StoreInformation.All);

            var imageUsage = Assert.Single(ImageAssetUsageDeterminationController.GetUsages(new[] { image }, RenderTestProject.GoOn(), _ => { }));
            var fileUsage = Assert.Single(FileAssetUsageDeterminationController.GetUsages(new[] { file }, RenderTestProject.GoOn(), _ => { }));
            Assert.Equal(new[] { welcome.ID, welcome.ID }, new[] { imageUsage.ArticleID, fileUsage.ArticleID });
            Assert.Equal("Home", imageUsage.PageName);
        }
    }
}
