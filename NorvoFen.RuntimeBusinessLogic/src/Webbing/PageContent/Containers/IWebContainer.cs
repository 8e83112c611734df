namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Containers;

using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs;

/// <summary>
/// Container.
/// </summary>
public interface IWebContainer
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
    /// Gets the paragraphs.
    /// </summary>
    /// <param name="activeMode">The active mode.</param>
    /// <returns>r.</returns>
    IWebParagraph[] GetParagraphs(ArticleActiveMode activeMode);
}
