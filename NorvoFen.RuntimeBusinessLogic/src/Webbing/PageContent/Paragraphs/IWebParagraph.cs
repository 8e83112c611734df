namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs;

using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;

/// <summary>
/// Paragraph.
/// </summary>
public interface IWebParagraph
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
    /// Gets the columns.
    /// </summary>
    /// <param name="activeMode">The active mode.</param>
    /// <returns>r.</returns>
    IWebParagraphColumn[] GetColumns(ArticleActiveMode activeMode);
}
