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
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using SQLite;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Shop
{
    public class ShopGeneratorTests
    {
        [Fact]
        public void TheShopIsPreparedAndQueuedForCopyingWithItsPages()
        {
            using (var test = TestWebProject.Create())
            {
                var shop = test.Project.CreateShopContext();
                var settings = new ShopSettingsController(shop);
                settings.WantOnlineShop = true;
                var article = new ShopArticleModel().Initialize(shop);
                article.Languages.Single().Description = "<p>Ein Becher.</p>";
                new ShopArticleController(shop).Store(article, false);
                // The terms and conditions are the project's page "About".
                var about = test.Project.PageManager.GetAllPagesDeep(PageActiveMode.All, PageDirtyMode.All, StoreInformation.All).Single(p => p.Name == "About");
                var legalEntities = new ShopLegalEntityController(shop);
                var legalEntity = legalEntities.GetDefaultEntity();
                legalEntity.AgbPageOid = about.BuildObjectIDString();
                legalEntities.Store(legalEntity);

                // As the render engine starts it for the output flavor of a build.
                var central = new MySimplyShopDummyRenderingCentral(shop, OutputFlavor.Output);
                var parameters = new RenderEngineParameterInfo(test.Project, new StoreInformation(OutputFlavor.Output), false);
                new ShopGenerator(central, OutputFlavor.Output, parameters).CheckGenerate();

                Assert.Equal("<p>Ein Becher.</p>", new ShopArticleController(shop).GetArticleById(article.Id.Value).Languages.Single().DescriptionRendered);
                Assert.True(parameters.WantProcessCopyJobs);
                var database = Assert.Single(parameters.JobsToCopy, j => j.IsSqliteShopDB);
                Assert.Equal(Path.Combine(test.FolderPath, "content", "shop.db"), database.AbsolutePath1);
                Assert.EndsWith(Path.Combine("shop-data", settings.ServerApiKey, "shop.db"), database.AbsolutePath2);
                // The backend's files (here the shipped version.json) go to the code folder.
                Assert.Contains(parameters.JobsToCopy, j => j.IsShopJob && j.AbsolutePath2.EndsWith(Path.Combine("shop", "version.json")));
                // Without store information the jobs cover every output variant, each in its own folder.
                var allJobs = new ShopRenderJobCreationController(shop).GenerateJobs(null, null);
                Assert.Equal(allJobs.Count, allJobs.Select(j => j.AbsolutePath2).Distinct().Count());

                // Before the engine copies the database, the shop's pages are prepared in it.
                Assert.True(database.BeforeAndAfterCopyProcessor.ProcessBeforeCopy(central, new FileInfo(database.AbsolutePath1), new FileInfo(database.AbsolutePath2), parameters, database));
                using (var prepared = new SQLiteConnection(database.AbsolutePath1))
                    Assert.EndsWith("about.html", prepared.ExecuteScalar<string>("SELECT RelativeUrl FROM PreparedPages WHERE PageOid = ?", legalEntity.AgbPageOid));

                // Once the backend is published (its version.json, then its configuration file), a
                // new API key still has it copied again, though both versions are equal.
                var version = parameters.JobsToCopy.Single(j => j.IsShopJob && j.AbsolutePath2.EndsWith("version.json"));
                Directory.CreateDirectory(Path.GetDirectoryName(version.AbsolutePath2));
                File.Copy(version.AbsolutePath1, version.AbsolutePath2);
                var configuration = new RenderFileOperationJobInfo(test.Project, FileOperationOriginalType.Template)
                {
                    StoreInformation = version.StoreInformation,
                    AbsolutePath2 = Path.Combine(Path.GetDirectoryName(version.AbsolutePath2), "config.php"),
                };
                File.WriteAllText(configuration.AbsolutePath2, "<?php $apiKey = '{ZpsApiKey}';");
                ((IRenderFileBeforeAndAfterCopyProcessor)new ShopGeneratorBeforeAndAfterCopyProcessor()).ProcessAfterCopy(central, null, new FileInfo(configuration.AbsolutePath2), parameters, configuration, true);
                var dirty = new ShopDirtyController(shop, false);
                Assert.False(dirty.MustCopyServerBackendFiles(OutputFlavor.Output));
                settings.GenerateNewServerApiKey();
                Assert.True(dirty.MustCopyServerBackendFiles(OutputFlavor.Output));
            }
        }
    }
}
