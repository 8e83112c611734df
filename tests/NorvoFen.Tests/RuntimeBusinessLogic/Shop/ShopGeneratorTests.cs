using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Engine;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Shop
{
    public class ShopGeneratorTests
    {
        [Fact]
        public void TheShopIsPreparedAndItsFilesAndDatabaseAreQueuedForCopying()
        {
            using (var test = TestWebProject.Create())
            {
                var shop = test.Project.CreateShopContext();
                var settings = new ShopSettingsController(shop);
                settings.WantOnlineShop = true;
                var article = new ShopArticleModel().Initialize(shop);
                article.Languages.Single().Description = "<p>Ein Becher.</p>";
                new ShopArticleController(shop).Store(article, false);

                // As the render engine starts it for the output flavor of a build.
                var parameters = new RenderEngineParameterInfo(test.Project, new StoreInformation(OutputFlavor.Output), false);
                new ShopGenerator(new MySimplyShopDummyRenderingCentral(shop, OutputFlavor.Output), OutputFlavor.Output, parameters).CheckGenerate();

                Assert.Equal("<p>Ein Becher.</p>", new ShopArticleController(shop).GetArticleById(article.Id.Value).Languages.Single().DescriptionRendered);
                Assert.True(parameters.WantProcessCopyJobs);
                var database = Assert.Single(parameters.JobsToCopy, j => j.IsSqliteShopDB);
                Assert.Equal(RenderFileOperationType.Copy, database.OperationType);
                Assert.Equal(Path.Combine(test.FolderPath, "content", "shop.db"), database.AbsolutePath1);
                Assert.EndsWith(Path.Combine("shop-data", settings.ServerApiKey, "shop.db"), database.AbsolutePath2);
                // The backend's files (here the shipped version.json) go to the code folder.
                Assert.Contains(parameters.JobsToCopy, j => j.IsShopJob && j.AbsolutePath2.EndsWith(Path.Combine("shop", "version.json")));
            }
        }
    }
}
