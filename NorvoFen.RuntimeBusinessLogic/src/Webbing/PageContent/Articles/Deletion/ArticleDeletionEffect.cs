namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Deletion;

/// <summary>
/// What gets deleted when deleting article?
/// </summary>
public enum ArticleDeletionEffect
{
	/// <summary>
	/// Only article
	/// </summary>
	OnlyArticle,

	/// <summary>
	/// Also paragraph (if empty)
	/// </summary>
	AlsoParagraph,

	/// <summary>
	/// Also column (if empty)
	/// </summary>
	AlsoColumn,

	/// <summary>
	/// Also container (if empty)
	/// </summary>
	AlsoContainer
}
