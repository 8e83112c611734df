namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs;


/// <summary>
/// Paragraph deletion effect.
/// </summary>
public enum ParagraphDeletionEffect
{
    /// <summary>
    /// Only paragraph.
    /// </summary>
    OnlyParagraph,

    /// <summary>
    /// Also container.
    /// </summary>
    AlsoContainer
}
