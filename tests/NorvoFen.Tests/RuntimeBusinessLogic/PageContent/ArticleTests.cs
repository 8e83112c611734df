using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.HtmlForm;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.TabularData;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.PageContent
{
    public class ArticleTests
    {
        [Fact]
        public void Article_with_a_table_and_a_form_is_added_edited_and_deleted()
        {
            using (var test = TestWebProject.Create())
            {
                var project = test.Project;
                var home = project.PageManager.GetAllProjectFolders().Single().ChildPages.Cast<WebPage>().First();
                var welcome = project.ArticleManager.GetArticles(home).Single();

                // Add: a second article in the same column, with a table of two columns and a form of one field.
                var article = new WebArticle(home)
                {
                    PageID = home.ID, Name = "Prices", AreaName = "Content",
                    OrderPosition = project.ArticleManager.GetHighestArticlePosition(home, "Content") + 1,
                    ContainerID = welcome.ContainerID, ParagraphID = welcome.ParagraphID, ParagraphColumnID = welcome.ParagraphColumnID
                };
                TabularDataController.PutTabularDataColumns(article.Values, "table",
                    new[] { new TabularDataColumnModel { Index = 0, Name = "Item" }, new TabularDataColumnModel { Index = 1, Name = "Price" } });
                TabularDataController.PutTabularDataRows(article.Values, "table", new[] { new TabularDataRowModel() });
                TabularDataController.PutTabularDataCells(article.Values, "table",
                    new[] { new TabularDataCellModel { Value = "Tea" }, new TabularDataCellModel { Value = "3" } }, 0);
                HtmlFormController.PutModelsToArticle(article.Values,
                    new[] { new HtmlFormElementModel { Name = "email", Type = HtmlFormElementType.MemoField, IsRequired = true } });
                article.Store(StoreInformation.All);
                Assert.Equal(new[] { "Welcome", "Prices" }, project.ArticleManager.GetArticles(home, true).Select(a => a.Name));

                // Edit: the stored article read back, its table columns swapped (the cells move with them).
                var stored = project.ArticleManager.GetArticleByID(article.ID);
                Assert.Equal(new object[] { "Tea", "3" }, TabularDataController.GetTabularDataCells(stored.Values, "table", 0).Select(c => c.Value));
                var form = HtmlFormController.GetModelsFromArticle(stored.Values).Single();
                Assert.Equal("email", form.Name);
                Assert.Equal(HtmlFormElementType.MemoField, form.Type);
                Assert.True(form.IsRequired);

                var columns = TabularDataController.GetTabularDataColumns(stored.Values, "table");
                var swapped = new[]
                {
                    new TabularDataColumnModel { Index = 0, Name = columns[1].Name }, new TabularDataColumnModel { Index = 1, Name = columns[0].Name }
                };
                TabularDataController.ReorderColumnContent(new[]
                {
                    new TabularDataColumnOldNewModel { Old = columns[1], New = swapped[0] }, new TabularDataColumnOldNewModel { Old = columns[0], New = swapped[1] }
                }, stored.Values, "table");
                TabularDataController.PutTabularDataColumns(stored.Values, "table", swapped);
                stored.Name = "Price list";
                stored.Store(StoreInformation.All);

                var edited = project.ArticleManager.GetArticleByID(article.ID);
                Assert.Equal("Price list", edited.Name);
                Assert.Equal(new[] { "Price", "Item" }, TabularDataController.GetTabularDataColumns(edited.Values, "table").Select(c => c.Name));
                Assert.Equal(new object[] { "3", "Tea" }, TabularDataController.GetTabularDataCells(edited.Values, "table", 0).Select(c => c.Value));

                // Delete.
                edited.Delete(StoreInformation.All);
                Assert.False(project.ArticleManager.ExistsArticle(article.ID));
                Assert.Equal("Welcome", project.ArticleManager.GetArticles(home).Single().Name);
            }
        }
    }
}
