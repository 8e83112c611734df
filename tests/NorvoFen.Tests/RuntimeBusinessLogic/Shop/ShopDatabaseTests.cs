using System.IO;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using SQLite;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Shop
{
    public class ShopDatabaseTests
    {
        [Fact]
        public void TheFirstUseCreatesShopDbAndALaterLoadUpgradesIt()
        {
            using (var test = TestWebProject.Create())
            {
                var shop = test.Project.CreateShopContext();
                new ShopSettingsController(shop).WantOnlineShop = true;

                Assert.Equal(0, new ShopArticleController(shop).CountAllArticles());
                var dbFilePath = Path.Combine(test.FolderPath, "content", "shop.db");
                Assert.True(File.Exists(dbFilePath));

                // An older database: version 9, before the SEO columns.
                using (var db = new SQLiteConnection(dbFilePath))
                {
                    db.Execute("ALTER TABLE ArticleLanguages DROP COLUMN SeoName");
                    db.Execute("INSERT INTO InternalSettings (Name, Value) VALUES ('LocalDatabaseVersion', '9')");
                }

                // The next project load checks again.
                test.Project.ClearLifetimeStorages();
                Assert.Equal(0, new ShopArticleController(shop).CountAllArticles());

                using (var db = new SQLiteConnection(dbFilePath))
                {
                    Assert.Contains(db.GetTableInfo("ArticleLanguages"), c => c.Name == "SeoName");
                    Assert.Equal("19", db.ExecuteScalar<string>("SELECT Value FROM InternalSettings WHERE Name = 'LocalDatabaseVersion'"));
                    // The untyped query binds its arguments as well.
                    Assert.Equal("19", db.Query("SELECT Value FROM InternalSettings WHERE Name = ?", "LocalDatabaseVersion").Single()[0].Item3);
                }
            }
        }

        [Fact]
        public void ADatabaseOfANewerVersionIsRefused()
        {
            using (var test = TestWebProject.Create())
            {
                var shop = test.Project.CreateShopContext();
                new ShopSettingsController(shop).WantOnlineShop = true;
                new ShopArticleController(shop).CountAllArticles();
                using (var db = new SQLiteConnection(Path.Combine(test.FolderPath, "content", "shop.db")))
                    db.Execute("INSERT INTO InternalSettings (Name, Value) VALUES ('LocalDatabaseVersion', '20')");

                test.Project.ClearLifetimeStorages();
                var refused = Assert.Throws<ZpRuntimeBusinessLogicException>(() => new ShopArticleController(shop).CountAllArticles());
                Assert.Contains("Version 20", refused.Message);
            }
        }
    }
}
