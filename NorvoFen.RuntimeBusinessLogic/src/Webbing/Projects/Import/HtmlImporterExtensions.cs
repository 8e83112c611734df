/*
 * Resolves the cross-references in an imported site model. Menu items, pages and articles store
 * lists of unique import IDs. These helpers turn such a list into the matching records from the
 * model's flat collections, comparing with EqualsNoCase. Each result keeps the order of the
 * model's collection, not of the ID list, and is null when that collection is null.
 * GetPageByMenuItem links a menu item to its page by absolute URL instead of by ID.
 */
using System.Linq;
using NorvoFen.HtmlImporter.MainConsole.Shared;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Import
{
    static class HtmlImporterExtensions
    {
        public static ImportedMenuModel[] GetRootMenuItems(this ImportedModel model)
        {
            // The filter walks AllMenuItems, so an item appears once even if its ID is listed
            // twice, and IDs that match no item are dropped without notice.
            return model.AllMenuItems?.Where(m => model.RootMenuItemUniqueImportIDs.Any(n => n.EqualsNoCase(m.UniqueImportID))).ToArray();
        }
        public static ImportedMenuModel[] GetChildMenuItems(this ImportedModel model, ImportedMenuModel menuItem)
        {
            return model.AllMenuItems?.Where(m => menuItem.ChildItemUniqueImportIDs.Any(n => n.EqualsNoCase(m.UniqueImportID))).ToArray();
        }
        public static ImportedArticleModel[] GetPageArticles(this ImportedModel model, ImportedPageModel page)
        {
            return model.AllArticles?.Where(m => page.ArticleUniqueImportIDs.Any(n => n.EqualsNoCase(m.UniqueImportID))).ToArray();
        }
        public static ImportedResourceModel[] GetPageResources(this ImportedModel model, ImportedPageModel page)
        {
            return model.AllResources?.Where(m => page.ResourceUniqueImportIDs.Any(n => n.EqualsNoCase(m.UniqueImportID))).ToArray();
        }
        public static ImportedResourceModel[] GetArticleResources(this ImportedModel model, ImportedArticleModel article)
        {
            return model.AllResources?.Where(m => article.LinkedResourceUniqueImportIDs.Any(n => n.EqualsNoCase(m.UniqueImportID))).ToArray();
        }
        public static ImportedResourceModel[] GetArticleOthers(this ImportedModel model, ImportedArticleModel article)
        {
            // "Other" links are looked up in AllResources, the same collection GetArticleResources
            // uses.
            return model.AllResources?.Where(m => article.LinkedOtherUniqueImportIDs.Any(n => n.EqualsNoCase(m.UniqueImportID))).ToArray();
        }
        public static ImportedPageModel[] GetArticlePages(this ImportedModel model, ImportedArticleModel article)
        {
            return model.AllPages?.Where(m => article.LinkedPageUniqueImportIDs.Any(n => n.EqualsNoCase(m.UniqueImportID))).ToArray();
        }
        public static ImportedPageModel[] GetRootPages(this ImportedModel model)
        {
            return model.AllPages?.Where(m => model.RootPageUniqueImportIDs.Any(n => n.EqualsNoCase(m.UniqueImportID))).ToArray();
        }
        public static ImportedPageModel GetPageByMenuItem(this ImportedModel model, ImportedMenuModel menuItem)
        {
            // FirstOrDefault returns null when no page URL matches, and takes the first page in
            // AllPages when several share the URL.
            return model.AllPages.FirstOrDefault(page => page.AbsoluteUrl.EqualsNoCase(menuItem.AbsoluteUrl));
        }
    }
}
