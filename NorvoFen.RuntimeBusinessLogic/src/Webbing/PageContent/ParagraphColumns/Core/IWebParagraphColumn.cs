/*
 * Read access to one column of a paragraph: its ID and order, the paragraph holding it, and its
 * articles as a List filtered by ArticleActiveMode. Together with GetParagraphs and GetColumns,
 * this forms the walk from container to paragraph to column to article.
 */
#nullable enable

using System.Collections.Generic;

using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;

public interface IWebParagraphColumn
{
	int DatabaseID { get; }
	int OrderPosition { get; }
	IWebParagraph Paragraph { get; }

	List<WebArticle> GetArticles( ArticleActiveMode activeMode );
}
