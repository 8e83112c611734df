namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Common
{
	/// <summary>
	/// Used in calls such as <see cref="NorvoFen.RuntimeBusinessLogic.Webbing.Paragraphs.IWebParagraphColumn.GetArticles(ArticleActiveMode)"/>.
	/// </summary>
	public enum ArticleActiveMode
	{
		/// <summary>
		/// All articles although some may be inactive.
		/// </summary>
		All,
		/// <summary>
		/// Only active articles.
		/// </summary>
		Active,
		/// <summary>
		/// Only inactive articles
		/// </summary>
		Inactive
	}
}
