using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Shop
{
    public class ShopModelsTests
    {
        [Fact]
        public void ArticlesCategoriesAndPricesAreReadBackWithTheirRelations()
        {
            using (var test = TestWebProject.Create())
            {
                var shop = test.Project.CreateShopContext();
                new ShopSettingsController(shop).WantOnlineShop = true;
                var languageCode = new ShopLegalEntityController(shop).GetDefaultEntity().LanguageCode;

                var categories = new ShopCategoryController(shop);
                var category = new ShopCategoryModel().Initialize(shop);
                var categoryName = category.GetLanguage(languageCode, shop);
                categoryName.Name = "Tassen";
                categories.Store(category, false);
                // A category is stored without its languages (its controller does not cascade); they have their own.
                new ShopCategoryLanguageController(shop).Store(categoryName);

                var articles = new ShopArticleController(shop);
                var article = new ShopArticleModel().Initialize(shop);
                var german = article.GetLanguage(languageCode, shop);
                german.Name = "Becher";
                german.Price = 9.95m;
                article.Variants = new List<ShopArticleVariantModel> { new ShopArticleVariantModel { Number = "A-1-rot" } };
                articles.Store(article, false);
                articles.SetCategoriesForArticle(article, new[] { category }, false);

                var back = articles.GetArticleById(article.Id.Value);
                Assert.Equal("A-1", back.Number);
                var backLanguage = Assert.Single(back.Languages);
                Assert.Equal(("Becher", 9.95m), (backLanguage.Name, backLanguage.Price));
                Assert.Equal("A-1-rot", Assert.Single(back.Variants).Number);
                Assert.Equal("Tassen", Assert.Single(articles.GetCategoriesForArticle(article.Id.Value)).Languages.Single().Name);
                Assert.Equal(article.Id, Assert.Single(articles.GetArticlesForCategory(category.Id.Value)).Id);

                // A store that fails midway leaves nothing of its transaction behind.
                Assert.Throws<System.Exception>(() => articles.SetArticlesForCategory(category, new[] { 0 }));
                Assert.Equal(article.Id, Assert.Single(articles.GetArticlesForCategory(category.Id.Value)).Id);
                Assert.Throws<System.InvalidOperationException>(() => articles.WrapInTransaction(() =>
                {
                    articles.Store(new ShopArticleModel { Number = "B-1" }, false);
                    throw new System.InvalidOperationException();
                }));
                Assert.Equal(1, articles.CountAllArticles());

                // Deleting the article takes its languages and variants along, not its category.
                articles.DeleteArticleById(article.Id.Value);
                Assert.Equal(0, articles.CountAllArticles());
                Assert.Empty(new ShopArticleLanguageController(shop).GetAll());
                Assert.Empty(new ShopArticleVariantController(shop).GetAll());
                Assert.NotNull(categories.GetCategoryById(category.Id.Value));
            }
        }

        [Fact]
        public void TheCategoriesOfAContextFollowItsStoresAndDeletes()
        {
            using (var test = TestWebProject.Create())
            {
                var shop = test.Project.CreateShopContext();
                new ShopSettingsController(shop).WantOnlineShop = true;
                var categories = new ShopCategoryController(shop);

                // At least one category, not one more each time.
                categories.EnsureAtLeastOneCategory();
                categories.EnsureAtLeastOneCategory();
                var root = Assert.Single(categories.GetRootCategories());

                // A toggled active flag reads back at once and marks the database for the next publish.
                test.Project.SettingsDynamic["ShopDirty.IsDirty.Output.LocalDatabase"] = false;
                categories.ToggleActive(root.Id.Value);
                Assert.NotEqual(root.IsActive, categories.GetCategoryById(root.Id.Value).IsActive);
                Assert.True(System.Convert.ToBoolean(test.Project.SettingsDynamic["ShopDirty.IsDirty.Output.LocalDatabase"]));

                // A delete that fails (no category has the id) leaves no transaction open, so the
                // next delete is still there once the shop's connection is closed and opened again.
                Assert.ThrowsAny<System.Exception>(() => categories.DeleteCategoryById(root.Id.Value + 1));
                categories.Delete(root);
                Assert.Empty(categories.GetRootCategories());
                new ShopSettingsController(shop).WantOnlineShop = false;
                new ShopSettingsController(shop).WantOnlineShop = true;
                Assert.Empty(new ShopCategoryController(test.Project.CreateShopContext()).GetRootCategories());
                categories.EnsureAtLeastOneCategory();
                categories.DeleteForAutomation(Assert.Single(categories.GetRootCategories()));
                Assert.Empty(categories.GetRootCategories());
            }
        }

        [Fact]
        public void ANewArticleNumberFollowsTheHighestNumberOfTheForm()
        {
            using (var test = TestWebProject.Create())
            {
                var shop = test.Project.CreateShopContext();
                new ShopSettingsController(shop).WantOnlineShop = true;
                var articles = new ShopArticleController(shop);
                foreach (var number in new[] { "A-7", " a-12 ", "B-30", "A-x" })
                    articles.Store(new ShopArticleModel { Number = number }, false);

                Assert.Equal("A-13", articles.CreateNextArticleNumber());
                Assert.Equal("A-13", new ShopArticleModel().Initialize(shop).Number);
            }
        }

        [Fact]
        public void TheShipmentCostRulesOfASetAreReadBackInTheirOrder()
        {
            using (var test = TestWebProject.Create())
            {
                var shop = test.Project.CreateShopContext();
                new ShopSettingsController(shop).WantOnlineShop = true;
                var set = new ShopShipmentCostSetModel().Initialize(new ShopLegalEntityController(shop).GetDefaultEntity(), shop);
                new ShopShipmentCostSetController(shop).Store(set);
                var costs = new ShopShipmentCostController(shop);
                foreach (var (name, position) in new[] { ("bis 5 kg", 2), ("bis 1 kg", 0), ("bis 2 kg", 1) })
                    costs.Store(new ShopShipmentCostModel { Name = name, OrderPosition = position, ShipmentCostSetId = set.Id.Value });

                Assert.Equal(new[] { "bis 1 kg", "bis 2 kg", "bis 5 kg" }, costs.GetAll().OrderBy(c => c.OrderPosition).Select(c => c.Name));
            }
        }
    }
}
