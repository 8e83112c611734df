using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.UserManagement;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.Pages
{
    public class PageTreeTests
    {
        private static WebPage child(WebPage parent, string name) => parent.ChildPages.Cast<WebPage>().Single(p => p.Name == name);

        [Fact]
        public void Pages_are_added_moved_and_cloned_deep()
        {
            using (var test = TestWebProject.Create())
            {
                var manager = test.Project.PageManager;
                var folder = manager.GetAllProjectFolders().Single();

                var contact = WebPageManager.FactorNewPage(folder);
                contact.Name = "Contact";
                contact.FileName = "contact";
                contact.FileType = ".html";
                contact.Type = PageType.Page;
                contact.OrderPosition = 3;
                contact.Values["teaser"] = "Write us";
                contact.Store(StoreInformation.All);
                Assert.Equal("Write us", manager.GetPageByID(contact.ID).Values["teaser"]);
                Assert.Equal(new[] { "Home", "About", "Contact" }, manager.GetAllProjectFolders().Single().ChildPages.Cast<WebPage>().Select(p => p.Name));
                Assert.Equal(folder.ID, manager.GetPageByID(contact.ID).ProjectFolderID);

                // Move "Team" from "About" to below "Home".
                var home = child(folder, "Home");
                var team = child(child(folder, "About"), "Team");
                team.ParentPage = home;
                team.Store(StoreInformation.All);
                Assert.Equal(home.ID, manager.GetPageByID(team.ID).ParentPageID);
                Assert.Empty(child(manager.GetAllProjectFolders().Single(), "About").ChildPages.Cast<WebPage>());

                // Clone "Home" (its article, its permission, its child page "Team") below "About".
                var group = new WebUserGroup(test.Project) { Name = "Editors", IsActive = true };
                group.Store(StoreInformation.All);
                new WebPagePermission(home) { UserGroupID = group.ID, CanEditPage = true }.Store(StoreInformation.All);
                var about = child(manager.GetAllProjectFolders().Single(), "About");
                var copy = manager.FactorNewPage();
                copy.CopyAndStoreDeepFrom(manager.GetPageByID(home.ID), about, StoreInformation.All);
                Assert.Single(manager.GetPageByID(home.ID).Permissions);
                Assert.Single(manager.GetPageByID(copy.ID).Permissions);
                Assert.NotEqual(home.ID, copy.ID);
                Assert.Equal(about.ID, copy.ParentPageID);
                Assert.NotEqual(home.ObjectID, copy.ObjectID);
                Assert.Equal("Team", copy.ChildPages.Cast<WebPage>().Single().Name);
                Assert.Equal("Welcome", test.Project.ArticleManager.GetArticles(copy).Single().Name);
                Assert.Equal("Welcome", test.Project.ArticleManager.GetArticles(manager.GetPageByID(home.ID)).Single().Name);
            }
        }

        /// <summary>
        /// The site search's words of a page: a letter written as an entity stays in its word.
        /// </summary>
        [Fact]
        public void Search_index_keeps_a_letter_written_as_an_entity_in_its_word()
        {
            using (var test = TestWebProject.Create())
            {
                var home = child(test.Project.PageManager.GetAllProjectFolders().Single(), "Home");
                home.Description = "Caf&eacute; M&uuml;ller";
                WebPageKeywordsHelper.UpdateKeywords(home);
                var keywords = System.Convert.ToString(test.Project.DataQuerier.ExecuteValue("SELECT [Keywords] FROM [PageKeyword] WHERE [PageID] = " + home.ID));
                Assert.Equal(new[] { "caf\u00e9", "home", "m\u00fcller", "welcome" }, keywords.Split(' ').OrderBy(k => k, System.StringComparer.Ordinal));
            }
        }

        [Fact]
        public void Search_results_page_is_made_once_with_the_site_search_widget()
        {
            using (var test = TestWebProject.Create())
            {
                var project = test.Project;
                var widgetFolderPath = System.IO.Path.Combine(project.SettingsGeneral.LocalWidgetsFolder.FullName, "SiteSearch");
                System.IO.Directory.CreateDirectory(widgetFolderPath);
                System.IO.File.WriteAllText(System.IO.Path.Combine(widgetFolderPath, "widget.json"),
                    @"{ ""settings"": { ""uiName"": ""Site search"", ""defaults"": { ""_internalType"": ""sitesearch"" } } }");

                var controller = new SearchPageController(project);
                Assert.True(controller.CheckEnsureSearchPagePresent());
                var link = project.AttributeManager.GetGlobalAttribute("search_location_link", string.Empty);
                var page = project.PageManager.GetAllProjectFolders().Single().ChildPages.Cast<WebPage>().Single(p => !p.IsVisible);
                Assert.Equal(page.ObjectIDUri, link);
                Assert.Equal("SiteSearch", test.Project.ArticleManager.GetArticles(page).Single().StyleName);
                Assert.False(controller.CheckEnsureSearchPagePresent());
            }
        }
    }
}
