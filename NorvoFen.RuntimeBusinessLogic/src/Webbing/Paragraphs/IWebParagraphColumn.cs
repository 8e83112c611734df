using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Paragraphs
{
	/// <summary>
	/// A paragraph column within a paragraph. Contains articles.
	/// </summary>
	public interface IWebParagraphColumn
	{
		/// <summary>
		/// The database ID.
		/// </summary>
		int DatabaseID { get; }
		/// <summary>
		/// Position of the column, used for sorting.
		/// </summary>
		int OrderPosition { get; }
		/// <summary>
		/// The paragraph that contains this column.
		/// </summary>
		IWebParagraph Paragraph { get; }
		/// <summary>
		/// The articles in this column.
		/// </summary>
		List<WebArticle> GetArticles(ArticleActiveMode activeMode);
	}
}
