namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;

using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs;

/// <summary>
/// Paragraph column.
/// </summary>
public interface IWebParagraphColumn
{
    /// <summary>
    /// Gets the database ID.
    /// </summary>
    /// <value>
    /// The database ID.
    /// </value>
    int DatabaseID { get; }

    /// <summary>
    /// Gets the order position.
    /// </summary>
    /// <value>
    /// The order position.
    /// </value>
    int OrderPosition { get; }

    /// <summary>
    /// Gets the paragraph.
    /// </summary>
    /// <value>
    /// The paragraph.
    /// </value>
    IWebParagraph Paragraph { get; }

    /// <summary>
    /// Gets the articles.
    /// </summary>
    /// <param name="activeMode">The active mode.</param>
    /// <returns>r.</returns>
    List<WebArticle> GetArticles(ArticleActiveMode activeMode);
}
