namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Deletion;

/// <summary>
/// What gets deleted when deleting paragraph?
/// </summary>
public enum ParagraphDeletionEffect
{
	/// <summary>
	/// Only paragraph
	/// </summary>
	OnlyParagraph,

	/// <summary>
	/// Also container (if empty)
	/// </summary>
	AlsoContainer
}
