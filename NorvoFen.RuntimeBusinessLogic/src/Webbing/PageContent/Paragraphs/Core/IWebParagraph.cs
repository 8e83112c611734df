/*
 * Read access to a paragraph: its database ID, its order position, and its columns for the given
 * article active mode, returned as an array.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;

public interface IWebParagraph
{
	public int DatabaseID { get;  }
	public int OrderPosition { get; }

	IWebParagraphColumn[] GetColumns( ArticleActiveMode activeMode );
}
