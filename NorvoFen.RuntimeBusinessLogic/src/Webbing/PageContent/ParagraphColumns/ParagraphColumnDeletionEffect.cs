namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns;


/// <summary>
/// Paragraph column deletion effect.
/// </summary>
public enum ParagraphColumnDeletionEffect
{
    /// <summary>
    /// Only column.
    /// </summary>
    OnlyColumn,

    /// <summary>
    /// Also paragraph.
    /// </summary>
    AlsoParagraph,

    /// <summary>
    /// Also container.
    /// </summary>
    AlsoContainer
}
