namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Deletion;

/// <summary>
/// What gets deleted when deleting paragraph column?
/// </summary>
public enum ParagraphColumnDeletionEffect
{
	/// <summary>
	/// Only column
	/// </summary>
	OnlyColumn,

	/// <summary>
	/// Also paragraph (if empty)
	/// </summary>
	AlsoParagraph,

	/// <summary>
	/// Also container (if empty)
	/// </summary>
	AlsoContainer
}
