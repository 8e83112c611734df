/*
 * Article filter: all, only active, or only inactive.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common
{
	public enum ArticleActiveMode
	{
		All,
		Active,
		Inactive
	}
}
