/*
 * Brings the parent references on a paragraph's columns and articles back in line with the
 * paragraph. The paragraph is first reloaded through the project's paragraph manager. Each column
 * then takes its container, page and area values from it, and each article takes its container,
 * page, paragraph and area values. Only items that changed are stored. The container overload
 * reloads the container and runs the paragraph version for each of its paragraphs.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs
{
    public static class ParagraphSanityController
    {
        public static bool EnsureHierachy(WebParagraph paragraph)
        {
            bool anything = false;

            // Reloads by ID so the check runs against the manager's copy, not the caller's. If the
            // paragraph, project or manager is null, or the lookup returns null, nothing runs and
            // false is returned.
            paragraph = paragraph?.WebProject?.ParagraphManager?.GetParagraphByID(paragraph.ID);
            paragraph?.Columns?.ForEach(delegate (WebParagraphColumn column)
            {
                bool storeColumn = false;
                if (column.ContainerID != paragraph.ContainerID)
                {
                    column.ContainerID = paragraph.ContainerID;
                    storeColumn = true;
                }
                if (column.PageID != paragraph.PageID)
                {
                    column.PageID = paragraph.PageID;
                    storeColumn = true;
                }
                if (column.AreaName != paragraph.AreaName)
                {
                    column.AreaName = paragraph.AreaName;
                    storeColumn = true;
                }
                if (storeColumn)
                {
                    column.Store();
                    anything = true;
                }
                // Articles are requested with ArticleActiveMode.All. Unlike columns, articles are
                // also checked for ParagraphID, which is pointed at this paragraph.
                column.GetArticles(ArticleActiveMode.All).ForEach(delegate (NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core.WebArticle article)
                {
                    bool storeArticle = false;
                    if (article.ContainerID != paragraph.ContainerID)
                    {
                        article.ContainerID = paragraph.ContainerID;
                        storeArticle = true;
                    }
                    if (article.PageID != paragraph.PageID)
                    {
                        article.PageID = paragraph.PageID;
                        storeArticle = true;
                    }
                    if (article.ParagraphID != paragraph.ID)
                    {
                        article.ParagraphID = paragraph.ID;
                        storeArticle = true;
                    }
                    if (article.AreaName != paragraph.AreaName)
                    {
                        article.AreaName = paragraph.AreaName;
                        storeArticle = true;
                    }
                    if (storeArticle)
                    {
                        article.Store();
                        anything = true;
                    }
                });
            });
            // True when at least one column or article was stored.
            return anything;
        }

        public static bool EnsureHierachy(WebContainer container)
        {
            bool anythingStored = false;

            container = container?.WebProject?.ContainerManager?.GetContainerByID(container.ID);
            // Every paragraph is processed even after one returns true. Each paragraph is reloaded
            // again inside the paragraph overload.
            container?.Paragraphs?.ForEach(delegate (WebParagraph paragraph) { if (EnsureHierachy(paragraph)) anythingStored = true; });
            return anythingStored;
        }
    }
}
