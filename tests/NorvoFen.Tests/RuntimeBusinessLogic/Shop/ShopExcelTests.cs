using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Export.Excel;
using NorvoFen.RuntimeBusinessLogic.Shop.Import;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using PhpBackendServer;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Shop
{
    public class ShopExcelTests
    {
        [Fact]
        public void TheExportHoldsTheLocalTablesAndTheBackendsOrders()
        {
            using (var test = TestWebProject.Create())
            {
                var shop = test.Project.CreateShopContext();
                var settings = new ShopSettingsController(shop);
                settings.WantOnlineShop = true;
                var article = new ShopArticleModel().Initialize(shop);
                new ShopArticleController(shop).Store(article, false);

                using (var backend = new PhpBackendService(Path.Combine(test.FolderPath, "backend"), settings.ServerApiKey))
                {
                    backend.AddOrder(new JObject { ["number"] = "B-7" }, null);
                    // The backend runs on the live site.
                    test.Project.SettingsGeneral.WwwAddress = backend.SiteUri.ToString();
                    var file = new FileInfo(Path.Combine(test.FolderPath, "export.xlsx"));
                    var warnings = ShopLocalDataExportController.Export(new ShopLocalDataExportInformation
                    {
                        Project = test.Project,
                        DestinationFilePath = file,
                        ShopWebApiCallingExecutor = new ShopWebApiCallingExecutor()
                    });

                    Assert.Empty(warnings);
                    using (var package = new ExcelPackage(file))
                    {
                        var sheets = package.Workbook.Worksheets;
                        Assert.Equal(new[] { "Kategorien", "Artikel" }, sheets.Take(2).Select(s => s.Name));
                        var articles = sheets["Artikel"];
                        var numberColumn = Enumerable.Range(1, articles.Dimension.End.Column).Single(c => articles.Cells[1, c].Text == "Number");
                        Assert.Equal("A-1", articles.Cells[2, numberColumn].Text);
                        Assert.Equal("B-7", sheets["Orders"].Cells[2, 1].Text);
                    }
                }
            }
        }

        [Fact]
        public void TheHeadstartImportMakesOneArticleARowInTheCategory()
        {
            using (var test = TestWebProject.Create())
            {
                var shop = test.Project.CreateShopContext();
                new ShopSettingsController(shop).WantOnlineShop = true;
                var category = new ShopCategoryModel().Initialize(shop);
                new ShopCategoryController(shop).Store(category, false);

                // Name, number, short description, description, price, image file (beside the sheet); row 1 is the header.
                var sheetFile = new FileInfo(Path.Combine(test.FolderPath, "headstart.xlsx"));
                using (var image = new Bitmap(8, 8))
                    image.Save(Path.Combine(test.FolderPath, "ton.png"), ImageFormat.Png);
                using (var package = new ExcelPackage(sheetFile))
                {
                    var sheet = package.Workbook.Worksheets.Add("Artikel");
                    sheet.Cells["A1"].LoadFromArrays(new[]
                    {
                        new object[] { "Name", "Nummer", "Kurz", "Beschreibung", "Preis", "Bild" },
                        new object[] { "Becher", "X-1", "Aus Ton", "<p>Groß</p>", 9.95m, "ton.png" },
                        new object[] { "Teller", "X-2", "Flach", "<p>Rund</p>", 12.5m, "ton.png" }
                    });
                    package.Save();
                }

                var count = 0;
                ShopLocalDataHeadstartImportController.Import(StoreInformation.All, new ShopLocalDataHeadstartImportInformation
                {
                    Project = test.Project,
                    SourceFilePath = sheetFile,
                    DestinationCategory = category,
                    DisableCancel = () => { }
                }, ref count);

                Assert.Equal(2, count);
                var articles = new ShopArticleController(shop).GetArticlesForCategory(category.Id.Value);
                Assert.Equal(new[] { "X-1", "X-2" }, articles.Select(a => a.Number));
                var cup = articles[0].Languages.Single();
                Assert.Equal(("Becher", "Aus Ton", "<p>Groß</p>", 9.95m), (cup.Name, cup.ShortDescription, cup.Description, cup.Price));
                // The image became an image asset once; both articles show it.
                var imageOid = articles[0].Images.Single().ImageOid;
                Assert.Equal(ObjectType.Image, WebHelper.DetectObjectType(imageOid));
                Assert.Equal(imageOid, articles[1].Images.Single().ImageOid);
            }
        }
    }
}
