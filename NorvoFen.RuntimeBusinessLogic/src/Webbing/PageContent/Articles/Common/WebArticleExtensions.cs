/*
 * Formats articles, containers, paragraphs and columns as short strings for log messages,
 * returning the text "null" for a null reference so the calls can be used inline.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;

public static class WebArticleExtensions
{
    /// <summary>
    /// An article shows its name in quotation marks plus its ID; the other three types show only
    /// the ID.
    /// </summary>
    public static string ToShortLogInfo(this WebArticle? article)
    {
        if (article is not null)
            return $"„{article.Name}“, ID {article.ID}";

        return "null";
    }

    public static string ToShortLogInfo(this WebContainer? container)
    {
        if (container is not null)
            return $"ID {container.ID}";

        return "null";
    }

    public static string ToShortLogInfo(this WebParagraph? paragraph)
    {
        if (paragraph is not null)
            return $"ID {paragraph.ID}";

        return "null";
    }

    public static string ToShortLogInfo(this WebParagraphColumn? column)
    {
        if (column is not null)
            return $"ID {column.ID}";

        return "null";
    }
}
