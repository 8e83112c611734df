using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs
{
    /// <summary>
    /// WebParagraphExtensions
    /// </summary>
    public static class WebParagraphExtensions
    {
        /// <summary>
        /// Ermittelt des ersten Artikels vom WebContainer-Objekt.
        /// </summary>
        /// <param name="container">WebContainer-Objekt</param>
        /// <returns>erster Artikel</returns>
        public static WebArticle GetFirstArticle(this WebContainer container)
        {
            if (container == null)
            {
                return null;
            }

            // Inactive articles count too, so the first article may be one that is not published.
            return container.GetArticles(ArticleActiveMode.All).FirstOrDefault();
        }

        /// <summary>
        /// Ermittelt des ersten Artikels vom WebParagraph-Objekt.
        /// </summary>
        /// <param name="paragraph">WebParagraph-Objekt</param>
        /// <returns>erster Artikel</returns>
        public static WebArticle GetFirstArticle(this WebParagraph paragraph)
        {
            if (paragraph == null)
            {
                return null;
            }

            // Columns are searched in their given order, so an empty first column is skipped and
            // the first article of a later column is returned.
            foreach (WebParagraphColumn column in paragraph.Columns)
            {
                WebArticle article = column.GetFirstArticle();
                if (article != null)
                {
                    return article;
                }
            }

            return null;
        }

        /// <summary>
        /// Ermittelt des ersten Artikels vom ParagraphColumn-Objekt.
        /// </summary>
        /// <param name="column">WebParagraphColumn-Objekt</param>
        /// <returns>erster Artikel</returns>
        public static WebArticle GetFirstArticle(this WebParagraphColumn column)
        {
            // Unlike the other overloads, this one does not check for a null column.
            return column.GetArticles(ArticleActiveMode.All).FirstOrDefault();
        }
    }
}
