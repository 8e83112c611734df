namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles;

/// <summary>
/// Article deletion effect.
/// </summary>
public enum ArticleDeletionEffect
{
    /// <summary>
    /// Only article.
    /// </summary>
    OnlyArticle,

    /// <summary>
    /// Also paragraph.
    /// </summary>
    AlsoParagraph,

    /// <summary>
    /// Also column.
    /// </summary>
    AlsoColumn,

    /// <summary>
    /// Also container.
    /// </summary>
    AlsoContainer
}
