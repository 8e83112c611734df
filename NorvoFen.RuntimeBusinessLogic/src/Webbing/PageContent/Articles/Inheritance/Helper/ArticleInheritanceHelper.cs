/*
 * Resolves article inheritance: which article an article takes its content from, which articles
 * inherit from a given item, and which articles on ancestor pages could still be inherited onto a
 * page. An inheritance ID of zero or less means the article is its own source.
 * GetPossibleArticlesToEntailFromOnPage climbs the parent page chain through a recursive helper
 * that shares one visited set and one result list.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.Helper
{
    public static class ArticleInheritanceHelper
    {
        /// <summary>
        /// The given ID comes first, followed by direct inheritors only. For example, item 7 with
        /// rows 12 and 15 pointing at it yields 7, 12, 15, and a null table yields just 7.
        /// </summary>
        public static int[] GetArticleIDsThatInheritFromItem(WebProject project, int pageItemID)
        {
            DataTable dt = project.DataQuerier.ExecuteTable(
                $@"SELECT [ID]
                        FROM [PageItem]
                        WHERE [InheritedFromPageItemID]={pageItemID}");

            List<int> result = new List<int> { pageItemID };

            if (dt != null)
            {
                result.AddRange(
                    from DataRow row in dt.Rows
                    select row["ID"].ReadFieldInteger());
            }


            return result.ToArray();
        }


        public static WebArticle GetEffectiveInheritedFromArticle(WebArticle pageItem)
        {
            int inheritedFromPageItemID = GetEffectiveInheritedFromArticleID(pageItem);
            // This is zero or less only when the article has no source and its own ID is not above
            // zero.
            if (inheritedFromPageItemID <= 0)
            {
                return null;
            }
            else if (inheritedFromPageItemID == pageItem.ID)
            {
                // An article that is its own source is returned as the same instance rather than
                // loaded again.
                return pageItem;
            }


            return pageItem.WebProject.ArticleManager.GetArticleByID(inheritedFromPageItemID);
        }


        internal static int GetEffectiveInheritedFromArticleID(WebArticle pageItem)
        {
            // Example: ID 5 with InheritedFromArticleID 0 gives 5, and with 9 it gives 9.
            if (pageItem.InheritedFromArticleID <= 0)
            {
                return pageItem.ID;
            }

            return pageItem.InheritedFromArticleID;
        }

        internal static int GetEffectiveInheritedFromArticleID(BeforeArticleInfo beforeArticleInfo)
        {
            if (beforeArticleInfo.InheritedFromArticleID <= 0)
            {
                return beforeArticleInfo.ArticleID;
            }

            return beforeArticleInfo.InheritedFromArticleID;
        }


        public static List<WebArticle> GetPossibleArticlesToEntailFromOnPage(WebPage page, string areaName)
        {
            List<WebArticle> result = new List<WebArticle>();
            if (page != null)
            {
                var articleDataAccessHelper = new ArticleDataAccessHelper(page.WebProject);
                var allRSSArticlesOnPage = articleDataAccessHelper.GetGhostArticlesOnPage(page.ID);

                // These are the sources already represented by a ghost article on this page; their
                // IDs are excluded from the result.
                int[] pageItemIDs = allRSSArticlesOnPage.Select(x => x.InheritedFromArticleID).ToArray();

                // The search starts at the parent page, so articles on the page itself are never
                // offered.
                doGetPossibleArticlesToEntailFromOnPage(
                    new HashSet<int>(),
                    result,
                    pageItemIDs,
                    InheritanceParentChildPageHelper.GetParentPage(page),
                    areaName);
            }


            return result;
        }


        private static void doGetPossibleArticlesToEntailFromOnPage(
            ISet<int> walkedPageIDs,
            List<WebArticle> result,
            int[] ownPageItemIDs,
            WebPage page,
            string areaName)
        {
            if (page != null)
            {
                // The visited set ends the walk if the parent chain loops back to a page already
                // seen.
                if (!walkedPageIDs.Contains(page.ID))
                {
                    walkedPageIDs.Add(page.ID);
                    var articleDataAccessHelper = new ArticleDataAccessHelper(page.WebProject);
                    var allInheritableArticlesOnPage = articleDataAccessHelper.GetInheritanceRelatedArticlesOnPage(
                        page.ID);
                    foreach (WebArticle pageItem in allInheritableArticlesOnPage)
                    {
                        // Area names are compared case-sensitively and ordinally.
                        if (string.Equals(pageItem.AreaName, areaName))
                        {
                            // An article already collected from a nearer page is not added twice,
                            // so results run from the nearest ancestor outward.
                            if (result.Find(x => x.ID == pageItem.ID) == null)
                            {
                                if (!ownPageItemIDs.Contains(pageItem.ID))
                                {
                                    result.Add(pageItem);
                                }
                            }
                        }
                    }

                    doGetPossibleArticlesToEntailFromOnPage(
                        walkedPageIDs,
                        result,
                        ownPageItemIDs,
                        InheritanceParentChildPageHelper.GetParentPage(page),
                        areaName);
                }
            }
        }
    }
}
