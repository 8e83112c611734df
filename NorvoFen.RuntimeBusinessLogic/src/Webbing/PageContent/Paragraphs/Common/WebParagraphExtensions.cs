/*
 * Finds the first article of a container, a paragraph or a paragraph column, always reading
 * articles with ArticleActiveMode.All.
 */
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Common
{
    public static class WebParagraphExtensions
    {
        public static WebArticle GetFirstArticle(this WebContainer container) 
            => container?.GetArticles(ArticleActiveMode.All).FirstOrDefault();

        /// <summary>
        /// Columns are checked in order and the first non-null first article wins, so leading
        /// columns without articles are passed over; a null paragraph gives null.
        /// </summary>
        public static WebArticle GetFirstArticle(this WebParagraph paragraph)
            => paragraph?.Columns.Select(column => column.GetFirstArticle()).Where(art => art!=null).FirstOrDefault();

        public static WebArticle GetFirstArticle(this WebParagraphColumn column)
            => column.GetArticles(ArticleActiveMode.All).FirstOrDefault();
    }
}
