using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using NorvoFen.BaseImaging;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Assets
{
    public class AssetImportTests
    {
        [Fact]
        public void ImportedImageIsScaledWithTheResizeRecordedAndAFileIsCopied()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var imageFilePath = Path.Combine(testProject.FolderPath, "Shop Front.png");
            using (var bitmap = new Bitmap(1600, 1200))
            {
                bitmap.Save(imageFilePath, ImageFormat.Png);
            }

            var image = new WebImageAsset(project) { Category = project.AssetManager.GetImageAssetAutoImportedCategory(StoreInformation.All) };
            WebImageAssetImportController.SafeImport(StoreInformation.All, image, new FileInfo(imageFilePath), "Shop Front.png",
                new WebImageImportFormat { SetMaxHeight = true, MaxHeight = 300 }, true, null);

            var stored = project.AssetManager.GetImageAssetByObjectID(image.ObjectID);
            Assert.Equal(image.ID, stored!.ID);
            // An asset found in a list of assets compares equal to itself.
            Assert.True(new WebAssetCollection { stored }.Contains(stored));
            using (var workingCopy = Image.FromFile(stored.GetFilePath(ImageFileVersion.WorkingCopy)))
            {
                Assert.Equal(new Size(400, 300), workingCopy.Size);
            }
            using (var original = Image.FromFile(stored.GetFilePath(ImageFileVersion.Original)))
            {
                Assert.Equal(new Size(1600, 1200), original.Size);
            }
            // 001's operation store holds the resize, so later edits can replay it on the original.
            Assert.Contains("300", stored.TransformationsXml);

            var textFilePath = Path.Combine(testProject.FolderPath, "price list.txt");
            File.WriteAllText(textFilePath, "Bread 3.20");
            var documents = new WebAssetCategory(project) { Name = "Documents", Type = AssetType.File };
            documents.Store(StoreInformation.All);
            var file = new WebFileAsset(project);
            WebFileAssetImportController.PerformFileOperation_Import(file, new FileInfo(textFilePath), documents);
            file.Store(StoreInformation.All);

            var storedFile = project.AssetManager.GetFileAssetByObjectID(file.ObjectID);
            Assert.Equal("Bread 3.20", File.ReadAllText(storedFile!.SourceFilePath.FullName));

            // A name ending in a number, imported again, counts that number up.
            var yearFilePath = Path.Combine(testProject.FolderPath, "prices2024.txt");
            File.WriteAllText(yearFilePath, "Rolls 0.40");
            WebFileAssetImportController.PerformFileOperation_Import(new WebFileAsset(project), new FileInfo(yearFilePath), documents);
            var again = new WebFileAsset(project);
            WebFileAssetImportController.PerformFileOperation_Import(again, new FileInfo(yearFilePath), documents);
            Assert.Equal("prices2025.txt", again.SourceFileName);

            // A sub-category renamed and stored twice moves its folder, with the file, both times.
            var prices = new WebAssetCategory(project) { Name = "Prices", Type = AssetType.File, Parent = documents };
            prices.Store(StoreInformation.All);
            var priceList = new WebFileAsset(project);
            WebFileAssetImportController.PerformFileOperation_Import(priceList, new FileInfo(textFilePath), prices);
            priceList.Store(StoreInformation.All);
            var renamed = project.AssetManager.GetAssetCategoryByID(prices.ID)!;
            renamed.Name = "Lists";
            renamed.Store(StoreInformation.All);
            renamed.Name = "Tables";
            renamed.Store(StoreInformation.All);
            var movedFile = project.AssetManager.GetFileAssetByObjectID(priceList.ObjectID);
            Assert.Equal("Bread 3.20", File.ReadAllText(movedFile!.SourceFilePath.FullName));
        }

        [Fact]
        public void ImportedWebPImageIsScaledAndItsWorkingCopySavedAsWebP()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var imageFilePath = Path.Combine(testProject.FolderPath, "Beach.webp");
            using (var bitmap = new Bitmap(1200, 900))
            {
                new ZetaImagingLoaderSaver().SaveImage(new FileInfo(imageFilePath), bitmap);
            }

            var image = new WebImageAsset(project) { Category = project.AssetManager.GetImageAssetAutoImportedCategory(StoreInformation.All) };
            WebImageAssetImportController.SafeImport(StoreInformation.All, image, new FileInfo(imageFilePath), "Beach.webp",
                new WebImageImportFormat { SetMaxHeight = true, MaxHeight = 300 }, true, null);

            // The WebP header is read apart from SkiaSharp; a new asset's compression is lossless.
            var workingCopy = project.AssetManager.GetImageAssetByObjectID(image.ObjectID)!.GetFilePath(ImageFileVersion.WorkingCopy);
            Assert.True(ProducerImageHelper.TryGetWebPImageInfo(workingCopy, out var info));
            Assert.Equal(new Size(400, 300), info.Size);
            Assert.Equal(ProducerImageHelper.WebPEncodingType.Lossless, info.Encoding);
        }
    }
}
