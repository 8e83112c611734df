/*
 * Formats articles, containers, paragraphs and paragraph columns as short strings for log
 * messages. Each overload accepts a null receiver and returns the literal text "null", which works
 * because extension methods are static calls. Articles show their quoted name and ID; the other
 * types show only their ID.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles
{
    public static class WebArticleExtensions
    {
        public static string ToShortLogInfo(this WebArticle article)
        {
            if (article != null)
            {
                // Example: an article named Home with ID 7 gives 'Home', ID 7.
                return $"'{article.Name}', ID {article.ID}";
            }
            return "null";
        }

        public static string ToShortLogInfo(this WebContainer container)
        {
            if (container != null)
            {
                return $"ID {container.ID}";
            }
            return "null";
        }

        public static string ToShortLogInfo(this WebParagraph paragraph)
        {
            if (paragraph != null)
            {
                return $"ID {paragraph.ID}";
            }
            return "null";
        }

        public static string ToShortLogInfo(this WebParagraphColumn column)
        {
            if (column != null)
            {
                return $"ID {column.ID}";
            }
            return "null";
        }
    }
}
