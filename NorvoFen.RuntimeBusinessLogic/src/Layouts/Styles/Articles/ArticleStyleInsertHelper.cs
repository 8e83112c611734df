/*
 * Enforces a style's per-page, per-area limit on how many instances may be inserted.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles
{
    public static class ArticleStyleInsertHelper
    {
        /// <summary>
        /// A limit of zero or less means unlimited. Otherwise it counts matching articles on the
        /// page, so with a limit of 2 and 2 existing the result is false.
        /// </summary>
        public static bool IsStyleQuantityAllowedForArea(IOnPageInsertable style, string areaName, WebPage page)
        {
            var maxInstances = style?.MaxInstanceCountPerAreaPerPage;
            if (maxInstances <= 0)
            {
                return true;
            }

            var existing = page?.WebProject?.ArticleManager.CountArticlesWithStyleOnPageInArea(style?.StyleName, areaName, page.ID);
            return existing < maxInstances;
        }
    }
}
