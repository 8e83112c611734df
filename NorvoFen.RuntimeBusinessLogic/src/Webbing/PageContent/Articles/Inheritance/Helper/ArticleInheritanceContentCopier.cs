using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.DataAccess;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.Helper
{
    public static class ArticleInheritanceContentCopier
    {
        /// <summary>
        ///  Copies an RSS Article to a page.
        /// </summary>
        /// <param name="destinationPage">
        ///  The page the RSS article will be inserted at.
        /// </param>
        /// <param name="copyFromArticle">
        ///  The copy source article.
        /// </param>
        /// <returns>The copied RSS article.</returns>
        public static WebArticle CopyContent(WebPage destinationPage, WebArticle copyFromArticle)
        {
            // The ghost points at the root source, not at an intermediate copy, so chains stay one
            // level deep.
            int inheritedFromArticleID = ArticleInheritanceHelper.GetEffectiveInheritedFromArticleID(copyFromArticle);

            WebProject project = destinationPage.WebProject;

            ArticleDataAccessHelper articleDataAccessHelper = new ArticleDataAccessHelper(project);
            // Only one ghost per source is allowed on a page, and none on the source article's own
            // page; otherwise nothing is created and null is returned.
            bool createNew = destinationPage.ID != copyFromArticle.PageID && !articleDataAccessHelper.HasGhostArticlesOnPage(destinationPage, inheritedFromArticleID);

            if (createNew)
            {
                // The container, paragraph and column are each stored before the next is built, so
                // each parent has its ID when the child refers to it.
                WebContainer container = new WebContainer(project)
                {
                    Page = destinationPage,
                    AreaName = copyFromArticle.AreaName,
                    OrderPosition = copyFromArticle.Container.OrderPosition
                };
                container.Store();

                WebParagraph paragraph = new WebParagraph(project)
                {
                    Page = destinationPage,
                    AreaName = copyFromArticle.AreaName,
                    Container = container,
                    OrderPosition = copyFromArticle.Paragraph.OrderPosition
                };
                paragraph.Store();

                WebParagraphColumn paragraphColumn = new WebParagraphColumn(project)
                {
                    Page = destinationPage,
                    Container = container,
                    Paragraph = paragraph,
                    AreaName = copyFromArticle.AreaName
                };
                paragraphColumn.Store();

                // Clears the cloned identity values so Store inserts a new row instead of
                // overwriting the source article.
                WebArticle newArticle = (WebArticle)copyFromArticle.Clone(StoreInformation.All, project);
                newArticle.ResetID();
                newArticle.ResetUnique();
                newArticle.ResetObjectID();
                newArticle.UseInheritanceFromParent = true;
                newArticle.InheritedFromArticleID = inheritedFromArticleID;
                newArticle.ParagraphColumn = paragraphColumn;
                newArticle.Paragraph = paragraph;
                newArticle.Container = container;
                newArticle.Page = destinationPage;
                newArticle.Store();
                return newArticle;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        ///  Copies the content of an RSS article to the current RSS article.
        /// </summary>
        /// <param name="destinationArticle">RSS article that shall receive the new content.</param>
        /// <param name="copyFromArticle">The content source article.</param>
        public static void CopyContent(WebArticle destinationArticle, WebArticle copyFromArticle)
        {
            if (destinationArticle == null)
            {
                // Both arguments are checked before any field is written, so a null never leaves
                // the destination half copied.
                throw new System.ArgumentNullException("destinationArticle");
            }
            if (copyFromArticle == null)
            {
                throw new System.ArgumentNullException("copyFromArticle");
            }

            // all backup only stuff:
            destinationArticle.Name = copyFromArticle.Name;
            // destinationArticle.ID -> stays the same
            // destinationArticle.ParagraphColumnID -> stays the same
            // destinationArticle.ContainerID -> stays the same
            // destinationArticle.ParagraphID -> stays the same
            // destinationArticle.UniqueID -> stays the same
            // destinationArticle.ObjectID -> stays the same
            destinationArticle.ActiveBegin = copyFromArticle.ActiveBegin;
            destinationArticle.ActiveEnd = copyFromArticle.ActiveEnd;

            // backup only stuff done.

            destinationArticle.AlwaysBuild = copyFromArticle.AlwaysBuild;
            // Settings and values are passed through the Assign methods rather than assigned by
            // reference.
            destinationArticle.AssignDynamicSettings(copyFromArticle.DynamicSettings);
            destinationArticle.StyleName = copyFromArticle.StyleName;
            destinationArticle.ArticleStyle = copyFromArticle.ArticleStyle;
            destinationArticle.AssignValues(copyFromArticle.Values);
            destinationArticle.Excerpt = copyFromArticle.Excerpt;
            destinationArticle.ItemTemplateName = copyFromArticle.ItemTemplateName;


            // combined RSS/non-RSS:
            destinationArticle.Store();
        }
    }
}
